using UnityEngine;

// A button that can be switched off: a panel opening or closing leaves the collider of a disabled button alone.
public class BasicButton : MonoBehaviour {
	
	public bool isEnabled = true;
}
