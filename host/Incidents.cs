using UnityEngine;

// The incidents' part of the City: the popup prefabs' buttons, as their prefabs wire them to the popup's handlers, and the
// clicker behind a popup that takes a click anywhere as its close; the tutorial's Back and Skip buttons.
public static partial class Scenes
{
	static partial void CityIncidents(GameObject managers, Transform gui)
	{
		Button(gui, "Tutorial Back Button", managers.transform.Find("TutorialManager").gameObject, "GotoPreviousStep");
		Child(gui, "Tutorial Skip Button").AddComponent<BoxCollider>().gameObject.AddComponent<TutorialSkipButton>();
		Prefab("Prefabs/Popups/News Popup", typeof(NewsPopup), popup => {
			Button(popup.transform, "Close Button", popup, "CloseClick").AddComponent<NewsCloseButton>();
			Button(popup.transform, "Clicker", popup, "TriggerCloseClick");
		});
		Prefab("Prefabs/Popups/Info Popup", typeof(InfoPopup), popup => {
			Button(popup.transform, "Button Standard", popup, "OKClick");
			Button(popup.transform, "Clicker", popup, "TriggerCloseClick");
		});
		Prefab("Prefabs/Popups/Dilemma Popup", typeof(DilemmaPopup), popup => {
			Button(popup.transform, "Button Standard", popup, "YesClick");
			Button(popup.transform, "Button Standard Red", popup, "NoClick");
			Button(popup.transform, "Button Standard Grey", popup, "WaitClick");
		});
		Prefab("Prefabs/Popups/Ultimatum Popup", typeof(UltimatumPopup), popup => {
			Button(popup.transform, "Button Standard", popup, "OKClick");
			for (int i = 1; i <= 5; i++) {
				Child(popup.transform, "Options/Option " + i).AddComponent<UltimatumRadioButton>().gameObject.AddComponent<BoxCollider>();
			}
		});
		Prefab("Prefabs/Popups/Adjust Sum Popup", typeof(AdjustSumPopup), popup => {
			Button(popup.transform, "Button Standard", popup, "OKClick");
			GameObject slider = Child(popup.transform, "Slider");
			slider.AddComponent<AdjustSumSlider>();
			slider.AddComponent<BoxCollider>();
			Child(slider.transform, "Background").transform.localScale = new Vector3(400, 1, 40);
			Child(slider.transform, "Thumb").AddComponent<SliderThumb>().boundsObject = slider.transform.Find("Background");
		});
		Prefab("Prefabs/Popups/Quiz Popup", typeof(QuizPopup), popup => {
			Button(popup.transform, "Button Standard", popup, "OKClick");
			popup.GetComponent<QuizPopup>().radioBtnPrefab = Prefab("Prefabs/Popups/Quiz Radio Button", typeof(QuizRadioButton),
				option => option.AddComponent<BoxCollider>());
		});
		Prefab("Prefabs/Popups/Tutorial Popup", typeof(TutorialPopup), popup => {
			Button(popup.transform, "Popup Holder/Button Standard", popup, "OKClick");
			Button(popup.transform, "Clicker", popup, "TriggerCloseClick");
		});
	}
}

// The scene's wiring of the tutorial's Skip button: a click ends the tutorial and lets the time run, a call with an argument set
// in the scene (StopTutorialIntro(true)), which a button's message can't carry.
public class TutorialSkipButton : MonoBehaviour
{
	private void OnClick()
	{
		MonoSingleton<SoundEffectsController>.instance.Play("Effects/Mouse_click");
		MonoSingleton<GameManager>.instance.StopTutorialIntro(true);
	}
}
