/*
 * Settings page for the player name, music and effects volume, language, and a reset confirmation.
 * Start reads the current values from the managers and wires the sliders to UpdateMusicVolume and
 * UpdateEffectsVolume, which apply volume at once. Name and language stay pending until SaveClick
 * writes them and saves the settings. Opening the page pauses the game and hides the other GUI,
 * and CloseComplete resumes play. The reset prompt fades in through iTween callbacks, and its
 * buttons only become clickable when that animation ends.
 */
using UnityEngine;

public class SettingsPage : Page
{
    private InputField _inputName;
    private Slider _sliderMusic;
    private Slider _sliderEffects;

    private UIButtoniTweenPlaneColour _btnLangNo;
    private UIButtoniTweenPlaneColour _btnLangNyno;

    private tk2dTextMesh _titleConfirm;
    private Transform _btnDeny;
    private Transform _btnConfirm;

    /// <summary>
    /// The language picked on the page, which only SaveClick applies to SettingsManager.
    /// </summary>
    private SettingsManager.Language _chosenLang;

    protected override void Start()
    {
        // base.Start sets _hasStarted, so this setup runs only once even if Start is called again.
        if (_hasStarted) return;
        base.Start();

        _inputName = transform.Find("Edit Name/Input").GetComponent<InputField>();
        _sliderMusic = transform.Find("Edit Music Volume/Slider").GetComponent<Slider>();
        _sliderEffects = transform.Find("Edit Effects Volume/Slider").GetComponent<Slider>();

        _btnLangNo = transform.Find("Edit Language/Button Lang No").GetComponent<UIButtoniTweenPlaneColour>();
        _btnLangNyno = transform.Find("Edit Language/Button Lang Nyno").GetComponent<UIButtoniTweenPlaneColour>();

        _titleConfirm = transform.Find("Reset Game/Confirm/Title").GetComponent<tk2dTextMesh>();
        _btnDeny = transform.Find("Reset Game/Confirm/Deny Button");
        _btnConfirm = transform.Find("Reset Game/Confirm/Confirm Button");

        _inputName.SetLabel(SettingsManager.instance.chosenName);
        _sliderMusic.UpdatePerc(MusicController.instance.masterVolume, true);
        _sliderEffects.UpdatePerc(SoundEffectsController.instance.masterVolume, true);

        // Each slider calls back by method name on this object.
        _sliderMusic.callbackTarget = gameObject;
        _sliderMusic.callbackFunction = "UpdateMusicVolume";

        _sliderEffects.callbackTarget = gameObject;
        _sliderEffects.callbackFunction = "UpdateEffectsVolume";

        _chosenLang = SettingsManager.instance.language;

        // The active language's button is greyed out and made unclickable, leaving only the other
        // language to pick.
        if (SettingsManager.instance.language == SettingsManager.Language.no)
        {
            _btnLangNo.Disable();
            _btnLangNyno.Enable();
            _btnLangNo.GetComponent<Collider>().enabled = false;
        }
        else if (SettingsManager.instance.language == SettingsManager.Language.nyno)
        {
            _btnLangNo.Enable();
            _btnLangNyno.Disable();
            _btnLangNyno.GetComponent<Collider>().enabled = false;
        }

        // The confirm prompt starts hidden, with the title at zero alpha and the buttons at zero
        // scale with colliders off, so ResetClick can animate them in.
        Color c = _titleConfirm.color;
        c.a = 0;
        _titleConfirm.color = c;
        _titleConfirm.gameObject.SetActive(false);
        _btnDeny.localScale = Vector3.zero;
        _btnConfirm.localScale = Vector3.zero;
        _btnDeny.GetComponent<Collider>().enabled = false;
        _btnConfirm.GetComponent<Collider>().enabled = false;
        _btnDeny.gameObject.SetActive(false);
        _btnConfirm.gameObject.SetActive(false);
    }

    public override void Open(float delay = 0.2f)
    {
        GameManager.instance.Pause(false,false);
        GuiManager.instance.HideGUIElements();
        base.Open(delay);
    }

    public override void Close(float delay = 0)
    {
        GuiManager.instance.ShowGUIElements(0.2f);
        StartCoroutine(HideCloseButton(delay));
        base.Close(delay);
    }

    protected override void CloseComplete()
    {
        // Play runs before base.CloseComplete destroys the page.
        GameManager.instance.Play();
        base.CloseComplete();
    }

    void UpdateMusicVolume(float perc)
    {
        MusicController.instance.SetMasterVolume(perc);
        // The top bar gets true only when the volume is zero or below.
        if (perc > 0){
            GuiManager.instance.topbar.UpdateMusic(false);
        } else {
            GuiManager.instance.topbar.UpdateMusic(true);
        }
    }

    void UpdateEffectsVolume(float perc)
    {
        // The single effects slider sets the same level on all four controllers.
        SoundEffectsController.instance.SetMasterVolume(perc);
        FireEffectsController.instance.SetMasterVolume(perc);
        AmbientController.instance.SetMasterVolume(perc);
        CrimeEffectsController.instance.SetMasterVolume(perc);
    }

    // reset confim anims

    void TitleConfirmAlphaUpdate(float alpha)
    {
        _titleConfirm.SetTextMeshAlpha(alpha);
    }

    void ShowConfirmationComplete()
    {
        _btnDeny.GetComponent<Collider>().enabled = true;
        _btnConfirm.GetComponent<Collider>().enabled = true;
    }

    void HideConfirmationComplete()
    {
        _titleConfirm.gameObject.SetActive(false);
        _btnDeny.gameObject.SetActive(false);
        _btnConfirm.gameObject.SetActive(false);
    }

    // btns

    void SaveClick ()
    {
        // The typed name is kept only if it is non-empty and not the placeholder, and its first
        // letter is upper-cased, so "river" becomes "River".
        if (_inputName.label.Length > 0 && _inputName.label != _inputName.defaultLabel) {
            SettingsManager.instance.chosenName = System.Char.ToUpper(_inputName.label[0]) + _inputName.label.Substring(1);
        }

        if (_chosenLang != SettingsManager.instance.language)
        {
            SettingsManager.instance.SetLanguage(_chosenLang);
            // After a language change, the population and date texts are redrawn.
            TopBarPopulation.UpdatePopulation(GameManager.instance.population);
            TimeManager manager = TimeManager.instance;
            manager.dateYearText.UpdateTime(manager.currentMonthIndex, manager.currentYearIndex);
        }
        MonoSingleton<SaveGameManager>.instance.SaveSettings();

        Close(0.2f);
    }

    void NoLanguageClick ()
    {
        _btnLangNo.Disable();
        _btnLangNyno.Enable();
        _btnLangNo.GetComponent<Collider>().enabled = false;
        _btnLangNyno.GetComponent<Collider>().enabled = true;

        _chosenLang = SettingsManager.Language.no;
    }

    void NynoLanguageClick()
    {
        _btnLangNo.Enable();
        _btnLangNyno.Disable();
        _btnLangNo.GetComponent<Collider>().enabled = true;
        _btnLangNyno.GetComponent<Collider>().enabled = false;

        _chosenLang = SettingsManager.Language.nyno;
    }

    void ResetClick ()
    {
        // Ignored while the prompt is already showing. HideConfirmationComplete deactivates the
        // title, which allows the prompt to open again.
        if (_titleConfirm.gameObject.activeSelf) return;

        _titleConfirm.gameObject.SetActive(true);
        _btnDeny.gameObject.SetActive(true);
        _btnConfirm.gameObject.SetActive(true);

        // The title fades in over 0.8 s and the buttons pop in 0.05 s apart. Their colliders only
        // come on in ShowConfirmationComplete, after the last tween, so nothing can be clicked
        // mid-animation.
        float time = 0.8f;
        float delay = 0;

        iTween.Stop(_titleConfirm.gameObject);
        iTween.ValueTo(_titleConfirm.gameObject, iTween.Hash("from", _titleConfirm.color.a, "to", 1, "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutQuad, 
            "onupdate", "TitleConfirmAlphaUpdate", "onupdatetarget", gameObject));

        delay += 0.05f;
        iTween.Stop(_btnDeny.gameObject);
        iTween.ScaleTo(_btnDeny.gameObject, iTween.Hash("scale", Vector3.one, "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutElastic));

        delay += 0.05f;
        iTween.Stop(_btnConfirm.gameObject);
        iTween.ScaleTo(_btnConfirm.gameObject, iTween.Hash("scale", Vector3.one, "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutElastic, 
            "oncomplete","ShowConfirmationComplete","oncompletetarget",gameObject));
    }

    void ConfirmDenyClick ()
    {
        // The colliders go off first so the buttons cannot be clicked while they shrink. Deny
        // shrinks 0.2 s after confirm, and when it finishes the whole prompt is deactivated.
        _btnDeny.GetComponent<Collider>().enabled = false;
        _btnConfirm.GetComponent<Collider>().enabled = false;

        float time = 0.5f;
        iTween.Stop(_titleConfirm.gameObject);
        iTween.ValueTo(_titleConfirm.gameObject, iTween.Hash("from", _titleConfirm.color.a, "to", 0, "time", time, "easetype", iTween.EaseType.easeOutQuad,
            "onupdate", "TitleConfirmAlphaUpdate", "onupdatetarget", gameObject));

        time = 0.3f;
        iTween.Stop(_btnConfirm.gameObject);
        iTween.ScaleTo(_btnConfirm.gameObject, iTween.Hash("scale", Vector3.zero, "time", time, "easetype", iTween.EaseType.easeOutQuad));

        iTween.ScaleTo(_btnDeny.gameObject, iTween.Hash("scale", Vector3.zero, "time", time, "delay", 0.2f, "easetype", iTween.EaseType.easeOutQuad,
            "oncomplete", "HideConfirmationComplete", "oncompletetarget", gameObject));
    }
}
