/*
 * Handles the colour swatches the player picks a colour from. A click moves a highlight onto the
 * swatch and locks that swatch. It stores the player's colour and an opponent colour, taken from
 * the next swatch number, in the settings. It then tweens the "you" character's two background
 * sprites to the new colours. The first pick also reveals the parent page's next button.
 */
using UnityEngine;

public class ColourPicker : MonoBehaviour
{
    private const string NAME_PREFIX = "Colour ";

    public Transform you;
    public ChoosePage parent;

    private Transform _pickerYou;
    private Transform _highlightYou;
    private Transform _currentSelectionYou;
    private bool _isFirstChoiceYou = true;

    void Start()
    {
        // The highlight stays hidden until the first pick, when SetHighlight activates it.
        _pickerYou = transform.FindChild("You");

        _highlightYou = _pickerYou.transform.FindChild("Highlight");

        _highlightYou.gameObject.SetActive(false);
    }

    private void SetHighlight(GameObject target, Transform highlight, bool isFirstRun)
    {

        float targetX = target.transform.position.x;
        float targetY = target.transform.position.y;

        float time;
        Vector3 currentPosition = highlight.position;

        // On the first pick the highlight appears 25 units left of the swatch and slides in over
        // 0.25 s.
        if (isFirstRun)
        {
            highlight.gameObject.SetActive(true);

            currentPosition.x = targetX - 25;
            currentPosition.y = targetY;

            highlight.position = currentPosition;

            time = 0.25f;
        }
        else
        {
            //nice transition based on distance
            float distance = Vector3.Distance(target.transform.position, currentPosition);

            //longest possible distance
            float diagonalLength = 536;
            // Otherwise the duration grows with distance, capped at the 536 diagonal: a 268 move
            // gives 0.5, so 0.6 s; anything 536 or longer takes 0.8 s.
            float distancePerc = distance / diagonalLength;
            distancePerc = distancePerc > 1 ? 1 : distancePerc;

            time = 0.4f + distancePerc * 0.4f;
        }

        iTween.MoveTo(highlight.gameObject, iTween.Hash(
            "x", targetX, "y", targetY,
            "time", time,
            "delay", 0,
            "easetype", iTween.EaseType.easeInOutExpo
        ));
    }

    private void ColourCharacter(Transform target, int colourID)
    {
        tk2dSprite innerBg = target.FindChild("Bg Inner").GetComponent<tk2dSprite>();
        tk2dSprite outerBg = target.FindChild("Bg Outer").GetComponent<tk2dSprite>();

        float time = 0.5f;
        Material darkColour = Resources.Load("Materials/ColourPickerDark" + colourID) as Material;
        Material lightColour = Resources.Load("Materials/ColourPicker" + colourID) as Material;

        MonoSingleton<SettingsManager>.instance.playerLightColour = lightColour.color;
        MonoSingleton<SettingsManager>.instance.playerDarkColour = darkColour.color;

        // The opponent takes the next colour, wrapping from 10 to 1, so it never matches the
        // player.
        int opponentColourID = colourID + 1;
        if (opponentColourID > 10) { opponentColourID = 1; }

        Material darkColourOpponent = Resources.Load("Materials/ColourPickerDark" + opponentColourID) as Material;
        Material lightColourOpponent = Resources.Load("Materials/ColourPicker" + opponentColourID) as Material;

        MonoSingleton<SettingsManager>.instance.opponentLightColour = lightColourOpponent.color;
        MonoSingleton<SettingsManager>.instance.opponentDarkColour = darkColourOpponent.color;

        // The materials start brighter than the sprites' current colours, so each tween fades down
        // to the chosen colour.
        innerBg.GetComponent<Renderer>().material.color = innerBg.color + new Color(0.3f, 0.3f, 0.3f);
        outerBg.GetComponent<Renderer>().material.color = outerBg.color + new Color(0.3f, 0.3f, 0.3f);

        // iTween changes the material colour; the onupdate callback copies it into the tk2d sprite
        // each frame, so the sprite shows the fade.
        iTween.ColorTo(innerBg.gameObject, iTween.Hash(
            "color", darkColour.color,
            "time", time,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", "ColourUpdate",
            "onupdateparams", innerBg,
            "onupdatetarget", gameObject
        ));

        iTween.ColorTo(outerBg.gameObject, iTween.Hash(
            "color", lightColour.color,
            "time", time,
            "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", "ColourUpdate",
            "onupdateparams", outerBg,
            "onupdatetarget", gameObject
        ));
    }

    private void ColourUpdate(tk2dSprite target)
    {
        target.SetSpriteColour(target.GetComponent<Renderer>().material.color);
    }

    private int GetColourIndex(string name)
    {
        // "Colour 7" yields 7, the number used in the material names.
        return int.Parse(name.Substring(NAME_PREFIX.Length));
    }

    private void ChooseClick(GameObject gameobject)
    {
        // The chosen swatch stops taking clicks and the previous one is clickable again, so only
        // the current choice is locked.
        gameobject.GetComponent<Collider>().enabled = false;

        if (_currentSelectionYou != null)
        {
            _currentSelectionYou.GetComponent<Collider>().enabled = true;
        }

        _currentSelectionYou = gameobject.transform;

        bool isFirstRun = false;

        if (_isFirstChoiceYou)
        {
            isFirstRun = true;
            _isFirstChoiceYou = false;
            parent.ShowNextButton();
        }

        SetHighlight(gameobject, _highlightYou, isFirstRun);

        ColourCharacter(you, GetColourIndex(gameobject.name));
    }
}
