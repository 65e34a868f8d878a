/*
 * Tints a child object named Highlight by tweening its material's _TintColor with iTween; while
 * selected, hover changes are ignored. The resting colour has zero alpha, so the highlight stays
 * invisible until the building is selected or hovered. The completion handlers are empty, so
 * nothing follows a finished tween.
 */
using UnityEngine;

public class NewBuildingTints : MonoBehaviour
{
    Transform _target;
    public Color rolloverColour;
    public Color selectedColour;
    Color _noColour;

    bool _isSelected;

    void Start()
    {
        // Start expects this child to exist; every later call goes through _target.
        _target = transform.FindChild("Highlight");
        _noColour = new Color();
        _noColour.r = 1;
        _noColour.g = 1;
        _noColour.b = 1;
        _noColour.a = 0;

        // Applied at start so the highlight begins hidden.
        _target.GetComponent<Renderer>().material.SetColor("_TintColor", _noColour);
    }

    public void SetSelected(bool isSelected)
    {
        _isSelected = isSelected;
        iTween.Stop(_target.gameObject);

        Color col = selectedColour;
        if (!isSelected)
            col = _noColour;

        // The tween starts from the material's current tint, so an interrupted tween continues
        // from where it stopped.
        iTween.ValueTo(_target.gameObject, iTween.Hash(
            "from",  _target.GetComponent<Renderer>().material.GetColor("_TintColor"),
            "to",    col,
            "name",  _target.name,
            "time",  0.3f,
            "easetype",    iTween.EaseType.easeOutQuad,
            "onupdate",      "ColourUpdate",
            "onupdatetarget",  gameObject,
            "oncomplete",       "SelectedColourComplete",
            "oncompletetarget",  gameObject
        ));
    }

    public void SetHover(bool isOver)
    {
        // If it's selected it will not response
        if (_isSelected)
            return;

        // Stopping first keeps a hover tween from fighting a running selection or earlier hover
        // tween.
        iTween.Stop(_target.gameObject);

        Color col = rolloverColour;
        if (!isOver)
            col = _noColour;

        iTween.ValueTo(_target.gameObject, iTween.Hash(
            "from",  _target.GetComponent<Renderer>().material.GetColor("_TintColor"),
            "to",    col,
            "name",  _target.name,
            "time",  0.3f,
            "easetype",    iTween.EaseType.easeOutQuad,
            "onupdate",      "ColourUpdate",
            "onupdatetarget",  gameObject,
            "oncomplete",       "HoverColourComplete",
            "oncompleteparams", isOver,
            "oncompletetarget",  gameObject
        ));
    }

    private void ColourUpdate(Color colour)
    {
        _target.GetComponent<Renderer>().material.SetColor("_TintColor", colour);
    }

    void HoverColourComplete(bool isOver)
    {

    }

    void SelectedColourComplete()
    {

    }
}
