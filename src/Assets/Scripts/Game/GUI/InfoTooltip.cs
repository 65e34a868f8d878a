/*
 * Toggles a help bubble with clicks on this object. Start finds the Bubble child and its text,
 * then hides the bubble at zero scale. Opening first closes every tooltip in the shared static
 * list, so only one stays open, then grows the bubble. Closing removes the tooltip from the list
 * and hides the bubble once the shrink tween ends.
 */
using UnityEngine;
using System.Collections.Generic;

// An info button that opens a bubble with a help text; opening one closes the other open ones.
public class InfoTooltip : MonoBehaviour
{
    /// <summary>
    /// This list is static, so every tooltip shares it. OnDestroy takes a destroyed tooltip out so
    /// it is never closed later.
    /// </summary>
    public static List<InfoTooltip> currentTooltips = new List<InfoTooltip>();

    private Transform _bubble;
    private tk2dTextMesh _text;

    private bool _hasStarted;
    private bool _isOpen;

    void Start()
    {
        // The guard lets SetTextFromXMLPath or Open call Start early without repeating the setup.
        if (_hasStarted) return;
        _hasStarted = true;

        _bubble = transform.Find("Bubble");
        _text = _bubble.Find("Text").GetComponent<tk2dTextMesh>();

        _bubble.localScale = Vector3.zero;
        _bubble.gameObject.SetActive(false);
    }

    public void Resize(float scale)
    {
        transform.localScale = new Vector3(scale, scale, scale);
    }

    public void SetTextFromXMLPath(string path, string valueID)
    {
        Start();
        _text.text = GuiTextManager.instance.GetValue(path + "." + valueID);
        _text.maxChars = _text.text.Length;
    }

    public void EnableButtons()
    {
        GetComponent<Collider>().enabled = true;
    }

    public void DisableButtons()
    {
        Close();
        GetComponent<Collider>().enabled = false;
    }

    void OnClick()
    {
        if (_isOpen)
            Close();
        else
            Open();
    }

    void Open()
    {
        Start();
        // The loop runs backwards because each Close removes its tooltip from this list.
        for (int i = currentTooltips.Count - 1; i >= 0; i--)
            currentTooltips[i].Close();
        currentTooltips.Add(this);

        _isOpen = true;
        _bubble.gameObject.SetActive(true);
        iTween.Stop(_bubble.gameObject);
        iTween.ScaleTo(_bubble.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.4f, "easetype", iTween.EaseType.easeOutExpo));
    }

    void Close()
    {
        if (!_isOpen) return;
        _isOpen = false;
        currentTooltips.Remove(this);

        iTween.Stop(_bubble.gameObject);
        // The bubble is only deactivated in CloseComplete, after the shrink has finished.
        iTween.ScaleTo(_bubble.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad,
            "oncomplete", "CloseComplete", "oncompletetarget", gameObject));
    }

    void CloseComplete()
    {
        _bubble.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        currentTooltips.Remove(this);
    }
}
