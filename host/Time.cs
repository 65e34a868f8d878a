using UnityEngine;

// The clock's part of the City: the pause blocker that resumes play; and the Quit popup that Escape opens in every scene.
public static partial class Scenes
{
	static partial void CityTime(GameObject managers, Transform gui)
	{
		Button(gui, "Blocker", MonoSingleton<GuiManager>.instance.gameObject, "PauseBlockerClicked");
	}

	private static void QuitPopupParts()
	{
		Prefab("Prefabs/Popups/Quit Popup", typeof(QuitPopup), popup => {
			foreach (string text in new[] { "Text Title", "Text Title Shadow", "Text Body" }) {
				Child(popup.transform, "Elements/" + text).AddComponent<tk2dTextMesh>();
			}
			QuitButton(popup, "Button Standard Red", "NoClick");
			QuitButton(popup, "Button Standard", "YesClick");
		});
	}

	private static void QuitButton(GameObject popup, string name, string function)
	{
		GameObject button = Button(popup.transform, "Elements/" + name, popup, function);
		Child(button.transform, "Text").AddComponent<tk2dTextMesh>();
		Child(button.transform, "Shadow").AddComponent<tk2dTextMesh>();
	}
}
