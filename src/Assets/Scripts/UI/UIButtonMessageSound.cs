using UnityEngine;

// NGUI's button message with the click sound: a click sends the function name to the target (this object if none), with this object.
public class UIButtonMessageSound : MonoBehaviour 
{
	public GameObject target;
	public string functionName;
	public bool isPlayingSound = true;

	private void OnClick()
	{
		if(!enabled)
			return;

		if(isPlayingSound)
			MonoSingleton<SoundEffectsController>.instance.Play("Effects/Mouse_click");

		if(target == null)
			target = gameObject;

		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
