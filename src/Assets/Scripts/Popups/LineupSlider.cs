/*
 * A slider that scrolls a panel sideways. Each fraction update moves the panel from x 780 at 0 to
 * -780 at 1, so 0.25 gives 390.
 */
using UnityEngine;

public class LineupSlider : Slider
{
	public const int PANEL_START_POS_X = 780;

	public Transform panel;


	public override void Start ()
	{
		if (_hasStarted) return; // Setup calls Start again
		base.Start ();
		
		Setup (100, false);
	}

	public override float UpdatePerc(float perc, bool isSetup = false)
	{
		perc = base.UpdatePerc(perc, isSetup);
		
		Vector3 v = Vector2.zero;
		v.x = PANEL_START_POS_X - (PANEL_START_POS_X * 2) * perc;
		panel.transform.localPosition = v;
		
		return perc;
	}
}
