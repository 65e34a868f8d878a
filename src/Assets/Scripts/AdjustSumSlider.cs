/*
 * A slider that turns its level into money: each update scales maxSum by base.UpdatePerc's result,
 * floors it to five hundred and shows it on the sibling "Text Sum" label.
 */
using UnityEngine;

public class AdjustSumSlider : Slider {
	
	public int maxSum = 100;
	
	private tk2dTextMesh _mesh;

	private int _currentSum;
	public int currentSum{ get{ return _currentSum; } }
	
	public override void Start () {
		_mesh = transform.parent.FindChild("Text Sum").GetComponent<tk2dTextMesh>();
		base.Start();
	}
	
	public override float UpdatePerc(float perc, bool isSetup = false){
		perc = base.UpdatePerc(perc, isSetup);
		
		_currentSum = MoneyManager.FloorToNearestFiveHundred(maxSum * perc);
		_mesh.text = MoneyManager.MoneyToString(_currentSum);
		
		return perc;
	}
	
}
