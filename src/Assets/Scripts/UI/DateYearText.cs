using UnityEngine;

// The month and year on the top bar; TimeManager updates it as the months go by.
public class DateYearText : MonoBehaviour
{
	private void Awake() {
		TimeManager manager = MonoSingleton<TimeManager>.instance;
		manager.dateYearText = this;
		UpdateTime(manager.currentMonthIndex, manager.currentYearIndex);
	}

	public void UpdateTime(int monthIndex, int yearIndex) {
		tk2dTextMesh mesh = GetComponent<tk2dTextMesh>();
		mesh.text = MonoSingleton<GuiTextManager>.instance.GetMonthLabel(monthIndex + 1) + " " + (MonoSingleton<TimeManager>.instance.startYear + yearIndex);
		mesh.maxChars = mesh.text.Length;
	}
}
