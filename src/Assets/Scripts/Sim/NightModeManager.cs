/*
 * Toggles a night look. TurnOnNightMode gives each listed object's shared material darker colour
 * values and hides the daytime-only objects. TurnOffNightMode restores white and shows those
 * objects again. isOn reports the state set by the last call.
 */
using UnityEngine;

public class NightModeManager : MonoSingleton<NightModeManager>
{
	public GameObject[] nightmodeObjects;
	public GameObject[] showOnlyWhenDaytime;
	private bool _isOn;
	
	#region properties
	
	public bool isOn
	{
		get
		{
			return _isOn;
		}
	}
	
	#endregion

	public override void Init()
	{

	}

	public void TurnOnNightMode(bool isAnimating = true)
	{
		_isOn = true;

		int len = nightmodeObjects.Length;

		for (int i = 0; i < len; i++) {
			GameObject go = nightmodeObjects[i];
			// Unity's overloaded bool test skips empty slots and destroyed objects.
			if (!go) {
				continue;
			}
			// sharedMaterial is the renderer's material asset, so the tint reaches every renderer
			// that shares it, not only this object.
			Color color = go.GetComponent<Renderer>().sharedMaterial.color;
			color.r = 0.44705883f;
			color.g = 0.41568628f;
			color.b = 0.44313726f;
			color.a = 1f;
			go.GetComponent<Renderer>().sharedMaterial.color = color;
		}

		len = showOnlyWhenDaytime.Length;
		for (int i = 0; i < len; i++) {
			GameObject go = showOnlyWhenDaytime[i];
			if (!go) {
				continue;
			}
			go.SetActive(false);
		}
	}

	public void TurnOffNightMode()
	{
		_isOn = false;
		int len = nightmodeObjects.Length;
		for (int i = 0; i < len; i++) {
			GameObject go = nightmodeObjects[i];
			if (!go) {
				continue;
			}
			Color color = go.GetComponent<Renderer>().sharedMaterial.color;
			color.r = 1f;
			color.g = 1f;
			color.b = 1f;
			color.a = 1f;
			go.GetComponent<Renderer>().sharedMaterial.color = color;
		}

		len = showOnlyWhenDaytime.Length;
		for (int i = 0; i < len; i++) {
			GameObject go = showOnlyWhenDaytime[i];
			if (!go) {
				continue;
			}
			go.SetActive(true);
		}
	}
}
