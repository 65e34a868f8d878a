/*
 * Base class for full-screen pages that slide up into view and back down. Awake hides the close
 * and help buttons, and Start parks the page 1536 units below its scene position. Open tweens the
 * page back up, and when that finishes OpenComplete pops the buttons in. Close tweens the page
 * down, and when that finishes CloseComplete raises onCloseComplete and destroys the page.
 */
using UnityEngine;
using System.Collections;

public class Page : MonoBehaviour
{

    public event System.Action onCloseComplete;

    protected Transform _btnClose;
    protected Transform _btnHelp;

    protected float animSpeedOpen = 0.6f;
    protected float animSpeedClose = 0.4f;

    protected virtual void Awake()
    {
        // The buttons start at zero scale and inactive, so ShowCloseButton and ShowHelpButton can
        // scale them up from nothing.
        _btnClose = transform.FindChild("Button Close Red");
        if (_btnClose != null) {
            _btnClose.localScale = Vector3.zero;
            _btnClose.gameObject.SetActive(false);
        }

        _btnHelp = transform.FindChild("Button Help");
        if (_btnHelp != null) {
            _btnHelp.localScale = Vector3.zero;
            _btnHelp.gameObject.SetActive(false);
        }
    }

    protected float _destinationY;
    protected bool _hasStarted;
    /// <summary>
    /// Records the scene y as the open position before moving away. _hasStarted lets subclasses
    /// detect a repeated Start.
    /// </summary>
    protected virtual void Start()
    {
        _destinationY = transform.localPosition.y;
        Vector3 position = transform.localPosition;
        position.y -= 1536f;
        position.z = -500f;
        transform.localPosition = position;
        _hasStarted = true;
    }

    public virtual void Open (float delay = 0)
    {
        // Stopping first keeps an unfinished open or close tween from fighting this one. iTween
        // calls OpenComplete on this object when the move ends.
        iTween.Stop(gameObject);
        Vector3 position = transform.localPosition;
        position.y = _destinationY;
        position.z = GuiManager.GUI_PAGE_DEPTH;

        iTween.MoveTo(gameObject, iTween.Hash("position", position, "time", animSpeedOpen, "delay", delay, "easetype", iTween.EaseType.easeOutExpo, 
            "oncomplete", "OpenComplete"));
    }

    public virtual void Close (float delay = 0.2f)
    {
        HideHelpButton(delay);

        iTween.Stop(gameObject);
        Vector3 position = transform.localPosition;
        position.y = _destinationY-1536f;
        position.z = GuiManager.GUI_PAGE_DEPTH;

        iTween.MoveTo(gameObject, iTween.Hash("position", position, "time", animSpeedClose, "delay", delay, "easetype", iTween.EaseType.easeInExpo,
            "oncomplete", "CloseComplete"));
    }

    public void ShowCloseButton(float delay = 0.15f)
    {
        if (_btnClose == null) return;
        iTween.Stop(_btnClose.gameObject);
        _btnClose.gameObject.SetActive(true);
        iTween.ScaleTo(_btnClose.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.6f, "delay", delay, "easetype", iTween.EaseType.easeOutElastic));
    }

    /// <summary>
    /// A coroutine, so it only runs when started with StartCoroutine. If there is no close button,
    /// it only waits.
    /// </summary>
    public IEnumerator HideCloseButton(float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        if (_btnClose != null) {
            iTween.Stop(_btnClose.gameObject);
            iTween.ScaleTo(_btnClose.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeOutQuad));
        }
    }

    public void ShowHelpButton(float delay = 0.2f)
    {
        if (_btnHelp == null) return;
        iTween.Stop(_btnHelp.gameObject);

        _btnHelp.gameObject.SetActive(true);
        iTween.ScaleTo(_btnHelp.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.6f, "delay", delay, "easetype", iTween.EaseType.easeOutElastic));
    }

    /// <summary>
    /// Returns 0.2 whenever a help button exists, regardless of delay, and 0 otherwise.
    /// </summary>
    public float HideHelpButton(float delay = 0)
    {
        if (_btnHelp == null) return 0;
        iTween.Stop(_btnHelp.gameObject);
        iTween.ScaleTo(_btnHelp.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "delay", delay, "easetype", iTween.EaseType.easeOutQuad));
        return 0.2f;
    }

    public virtual void Destroy ()
    {
        Destroy(gameObject);
    }

    protected virtual void OpenComplete()
    {
        ShowCloseButton(0);
        ShowHelpButton(0.2f);
    }

    /// <summary>
    /// Listeners are told about the close before the object is destroyed.
    /// </summary>
    protected virtual void CloseComplete()
    {
        if (onCloseComplete != null) onCloseComplete();
        Destroy();
    }
    
    protected virtual void CloseClick()
    {
        Close(0.2f);
    }

    protected virtual void HelpClick()
    {

    }
}
