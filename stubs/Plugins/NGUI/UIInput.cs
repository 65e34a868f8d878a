// Stand-in for NGUI's UIInput: a typed value shown on its label (the default text when empty, "|" after it while selected), with
// onChange and onSubmit delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour {
	public UILabel label; // wired in the scene: the UILabel among its children
	public string defaultText = "";
	public int characterLimit;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	string mValue = "";
	bool mSelected;

	public string value {
		get { return mValue; }
		set {
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	public bool isSelected {
		get { return mSelected; }
		set {
			if (value) UICamera.selectedObject = gameObject;
			else if (mSelected) UICamera.selectedObject = null;
		}
	}

	void OnSelect(bool selected) {
		mSelected = selected;
		UpdateLabel();
	}

	void UpdateLabel() {
		if (label == null) label = GetComponentInChildren<UILabel>();
		string shown = mValue.Length == 0 && !mSelected ? defaultText : mValue;
		label.text = mSelected ? shown + "|" : shown;
	}

	// Stand-in only: the host types text into the input (up to characterLimit) and submits it.
	public void Type(string text) {
		isSelected = true;
		value = characterLimit > 0 && text.Length > characterLimit ? text.Substring(0, characterLimit) : text;
		EventDelegate.Execute(onSubmit);
	}
}
