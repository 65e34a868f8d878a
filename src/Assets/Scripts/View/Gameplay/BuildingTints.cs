/*
 * Tints a building's tk2dSprite for selection, hover and a pulsing warning. Each change is an
 * iTween ValueTo that feeds ColourUpdate every frame, and each setter first stops the sprite's
 * running tweens. Selection blocks hover and warning tweens. The warning pulse alternates between
 * warningColour and white through WarningColourComplete, and the hover and selection completion
 * handlers restart it once they finish.
 */
using UnityEngine;

public class BuildingTints : MonoBehaviour
{
    tk2dSprite _sprite;
    public Color rolloverColour;
    public Color selectedColour;
    public Color warningColour;
    Color      _noColour;

    bool _isSelected;
    bool _isWarning;
    bool _isHovering;
    /// <summary>
    /// Direction of the next warning tween: true heads to warningColour, false back to white.
    /// </summary>
    bool _isAnimatingWarningIn = true;

    void Start()
    {
        _sprite = GetComponent<tk2dSprite>();
        // Opaque white, which leaves the sprite untinted.
        _noColour = new Color();
        _noColour.r = 1;
        _noColour.g = 1;
        _noColour.b = 1;
        _noColour.a = 1;
    }

    public void SetSelected(bool isSelected)
    {
        _isSelected = isSelected;
        iTween.Stop(_sprite.gameObject);

        Color col = selectedColour;
        if (!isSelected)
            col = _noColour;

        iTween.ValueTo(_sprite.gameObject, iTween.Hash(
            "from",  _sprite.color,
            "to",    col,
            "name",  _sprite.gameObject.name,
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

        // A hover stops the running pulse tween and sets _isHovering, so the warning cycle pauses
        // until HoverColourComplete resumes it.
        _isHovering = isOver;

        iTween.Stop(_sprite.gameObject);

        Color col = rolloverColour;
        if (!isOver)
            col = _noColour;

        iTween.ValueTo(_sprite.gameObject, iTween.Hash(
            "from",  _sprite.color,
            "to",    col,
            "name",  _sprite.gameObject.name,
            "time",  0.3f,
            "easetype",    iTween.EaseType.easeOutQuad,
            "onupdate",      "ColourUpdate",
            "onupdatetarget",  gameObject,
            "oncomplete",       "HoverColourComplete",
            "oncompleteparams", isOver,
            "oncompletetarget",  gameObject
        ));
    }

    public void SetWarning(bool isWarning)
    {
        if (_isWarning == isWarning)
            return;

        _isWarning = isWarning;
        // Hover is cleared so WarningColourComplete keeps the pulse going.
        if (_isWarning)
            _isHovering = false;

        if (_isSelected)
            return;

        float speed = -1;
        float delayOverride = -1;
        // Turning the warning off fades to white in 0.1s with no delay. Its completion flips the
        // direction back to true and does not restart, so the next warning begins by tinting in.
        if (!_isWarning)
        {
            _isAnimatingWarningIn = false;
            speed = 0.1f;
            delayOverride = 0;
        } else {
            SoundEffectsController.instance.Play("Effects/Building_alert");
        }

        AnimateWarning(speed, delayOverride);
    }

    private void ColourUpdate(Color colour)
    {
        _sprite.SetSpriteColour(colour);
    }

    void HoverColourComplete(bool isOver)
    {
        if (!isOver)
        {
            _isHovering = false;
            if (_isWarning)
                AnimateWarning();
        }
    }

    void AnimateWarning(float speed = -1, float delayOverride = -1)
    {
        if (speed == -1)
            speed = 1.2f;

        iTween.Stop(_sprite.gameObject);
        // Defaults: 1.2s tweens, waiting 0.2s before tinting in and 0.5s before fading back.
        float delay = 0.2f;

        Color col = warningColour;
        if (!_isAnimatingWarningIn)
        {
            col = _noColour;
            delay = 0.5f;
        }

        if (delayOverride != -1)
            delay = delayOverride;

        iTween.ValueTo(_sprite.gameObject, iTween.Hash(
            "from",  _sprite.color,
            "to",    col,
            "name",  _sprite.gameObject.name,
            "time",  speed,
            "delay", delay,
            "easetype",    iTween.EaseType.easeOutQuad,
            "onupdate",      "ColourUpdate",
            "onupdatetarget",  gameObject,
            "oncomplete",       "WarningColourComplete",
            "oncompletetarget",  gameObject
        ));
    }

    void WarningColourComplete()
    {
        _isAnimatingWarningIn = !_isAnimatingWarningIn;

        if (_isWarning && !_isHovering)
            AnimateWarning();
    }

    void SelectedColourComplete()
    {
        // Also runs after deselecting; only then does a pending warning resume.
        if (_isWarning && !_isSelected)
            AnimateWarning();
    }
}
