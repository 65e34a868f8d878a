/*
 * Runs the top bar of game controls. It slides in and out with iTween, mirrors the game's play
 * state in its pause and play buttons, and passes clicks to the shared game, time, music and GUI
 * managers. Start caches child objects by name, parks the bar SHOW_MOVE_Y units above its resting
 * y and deactivates it, so Show must be called to bring it in.
 */
using UnityEngine;
using System.Collections;

public class TopBar : MonoBehaviour 
{	
	private const int SHOW_MOVE_Y = 100;
	
	private GameObject _btnPause;
	private GameObject _btnPlay;
	private GameObject _btnMusic;
	private GameObject _btnMusicMute;
	private tk2dSprite _disabled;
	private tk2dTextMesh _textSettingsSpeed;

	private bool _currentPlayStatus;
	private float _startPosY;
	private bool _isShowing;

	private void Start()
	{
		_btnPause = transform.Find("Button Pause").gameObject;
		_btnPlay = transform.Find("Button Play").gameObject;
		_btnMusic = transform.Find("Button Music").gameObject;
		_btnMusicMute = transform.Find("Button Music Mute").gameObject;
		_btnMusic.SetActive(false);
		_disabled = transform.Find("Disabled").GetComponent<tk2dSprite>();
		_textSettingsSpeed = transform.Find("Text Settings Speed").GetComponent<tk2dTextMesh>();
		_textSettingsSpeed.gameObject.SetActive(false);
		_disabled.gameObject.SetActive(false);

		// Set to the opposite of the current state, so the first Update sees a mismatch and shows
		// the correct button.
		_currentPlayStatus = !MonoSingleton<GameManager>.instance.isPlaying;

		_textSettingsSpeed.text = "x" + MonoSingleton<TimeManager>.instance.currentSpeed;

		// _startPosY is the resting y, and the bar starts SHOW_MOVE_Y higher; for example, a
		// resting y of 0 starts at 100.
		_startPosY = transform.localPosition.y;
		Vector3 pos = transform.localPosition;
		pos.y += SHOW_MOVE_Y;
		transform.localPosition = pos;
		gameObject.SetActive(false);
	}
	
	private void Update()
	{
		// Polls every frame, so play state changed elsewhere, and not only by these buttons,
		// updates which of pause or play is shown.
		if(_currentPlayStatus != MonoSingleton<GameManager>.instance.isPlaying)
		{
			if(MonoSingleton<GameManager>.instance.isPlaying)
			{
				_btnPause.SetActive(true);
				_btnPlay.SetActive(false);
			}
			else
			{
				_btnPause.SetActive(false);
				_btnPlay.SetActive(true);
			}
			_currentPlayStatus = MonoSingleton<GameManager>.instance.isPlaying;
		}
	}

	public void Show(float delay = 0)
	{
		// _isShowing makes repeated Show or Hide calls do nothing until the opposite one is
		// called.
		if(_isShowing)
		{
			return;
		}
		
		_isShowing = true;
		gameObject.SetActive(true);
		
		Hashtable hashParams = new Hashtable();
		hashParams.Add("y", _startPosY);
		hashParams.Add("time", 0.8f);
		hashParams.Add("delay", delay);
		hashParams.Add("easetype", iTween.EaseType.easeInOutExpo);
		hashParams.Add("islocal", true);
		
		iTween.MoveTo(gameObject, hashParams);
	}
	
	public void Hide(float delay = 0)
	{
		if(!_isShowing)
		{
			return;
		}
		
		_isShowing = false;
		// The bar stays active while hidden and is only moved up by SHOW_MOVE_Y.
		gameObject.SetActive(true);
		
		Hashtable hashParams = new Hashtable();
		hashParams.Add("y", _startPosY + SHOW_MOVE_Y);
		hashParams.Add("time", 0.8f);
		hashParams.Add("delay", delay);
		hashParams.Add("easetype", iTween.EaseType.easeInOutExpo);
		hashParams.Add("islocal", true);
		
		iTween.MoveTo(gameObject, hashParams);
	}
	
	public void SetEnabled(bool isEnabled)
	{
		_disabled.gameObject.SetActive(!isEnabled);
	}
	
	public void UpdateLanguage()
	{
		TopBarPopulation.UpdatePopulation(MonoSingleton<GameManager>.instance.population);
	}

	public void UpdateMusic(bool isMuted)
	{
		// Swaps only when the shown button disagrees with isMuted, so repeated calls with the same
		// value change nothing.
		if(isMuted && _btnMusicMute.activeSelf)
		{
			_btnMusic.SetActive(true);
			_btnMusicMute.SetActive(false);
		}
		else if(!isMuted && _btnMusic.activeSelf)
		{
			_btnMusic.SetActive(false);
			_btnMusicMute.SetActive(true);
		}
	}

	private void PauseClicked()
	{
		if(MonoSingleton<GameManager>.instance.isPlaying)
		{
			MonoSingleton<GameManager>.instance.Pause(true, false);
			_btnPause.SetActive(false);
			_btnPlay.SetActive(true);
		}
	}

	private void PlayClicked()
	{
		if(!MonoSingleton<GameManager>.instance.isPlaying)
		{
			MonoSingleton<GameManager>.instance.Play();			
			_btnPause.SetActive(true);
			_btnPlay.SetActive(false);
		}
	}

	private void HelpClicked()
	{
		MonoSingleton<GuiManager>.instance.OpenHelpPage(0);
	}

	private void MusicClicked()
	{
		_btnMusic.SetActive(false);
		_btnMusicMute.SetActive(true);
		MonoSingleton<MusicController>.instance.SetMasterVolume(1); // unmute
	}

	private void MusicMuteClicked()
	{
		_btnMusic.SetActive(true);
		_btnMusicMute.SetActive(false);
		MonoSingleton<MusicController>.instance.SetMasterVolume(0); // mute
	}

	private void SettingsClicked()
	{
		MonoSingleton<GuiManager>.instance.OpenSettingsPage(0);
	}

	private void SpeedClicked()
	{
		int speed = MonoSingleton<TimeManager>.instance.currentSpeed;

		// Cycles through 1, 2, 3, 5 and 10, then back to 1; any other speed also resets to 1.
		if(speed == 1)
			speed = 2;
		else if(speed == 2)
			speed = 3;
		else if(speed == 3)
			speed = 5;
		else if(speed == 5)
			speed = 10;
		else
			speed = 1;

		_textSettingsSpeed.text = "x" + speed;
		MonoSingleton<TimeManager>.instance.currentSpeed = speed;
	}
}
