/*
 * Shrinks the skip button away on click, then starts loading the City scene and, one second later,
 * deactivates the intro's door camera and four scene groups found next to the button under its
 * parent.
 */
using UnityEngine;

/// <summary>
/// Main class used to control the skip intro button.
/// </summary>
public class SkipIntroButton : MonoBehaviour 
{
	public void SkipIntroClick()
	{
		// Stop from clicking again
		GetComponent<Collider>().enabled = false;
		
		// iTween calls HideButtonComplete by this name when the 0.3 s shrink ends; the collider
		// stays off so a second click cannot start it again.
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "delay", 0.05f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "HideButtonComplete"));
	}
		
	private void HideButtonComplete()
	{
		// Remove skip button.
		gameObject.SetActive(false);
		transform.parent.Find("Button Camera").gameObject.SetActive(false);
		
		Invoke("HideAllSceneElements", 1);
		SimplePreloader.LoadScene("City");
	}
	
	private void HideAllSceneElements()
	{		
		transform.parent.Find("Door Camera").gameObject.SetActive(false);
		transform.parent.Find("Scene 1 - Silhouettes").gameObject.SetActive(false);
		transform.parent.Find("Scene 2 - Urne").gameObject.SetActive(false);
		transform.parent.Find("Scene 3 - Town Hall").gameObject.SetActive(false);
		transform.parent.Find("Scene 4 - Office").gameObject.SetActive(false);
	}
}
