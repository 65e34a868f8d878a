/*
 * Runs scene changes behind a loading screen. LoadScene shows the car graphics for "City" and the
 * standard graphics otherwise, waits for the show animation to finish, then starts the
 * asynchronous load. When Unity reports the level loaded, SaveGameManager and GuiManager are told,
 * and the screen is hidden once at least MIN_SHOW_TIME has passed since loading began. While
 * loading, both graphics add a title dot every FADE_OUT_TIME seconds.
 */
using UnityEngine;

public class SimplePreloader : MonoSingleton<SimplePreloader>
{
	private const float MIN_SHOW_TIME = 1f;
	
	private StandardPreloader _graphicsStd;
	private CarPreloader _graphicsCar;
	
	private bool _isLoading;

	private string _prevSceneLoaded;
	private string _sceneToLoad;
	
	private float _timeSinceLastUpdate;
	private float _timeAtShowComplete;

	private PreloaderGraphics _currentLoader;


	public string currentScene
	{
		get { return _sceneToLoad; }
	}

	public string prevScene
	{
		get { return _prevSceneLoaded; }
	}


	private void Start()
	{
		_graphicsStd = transform.FindChild("Graphics Standard").GetComponent<StandardPreloader>();
		_graphicsStd.gameObject.SetActive(false);

		_graphicsCar = transform.FindChild("Graphics Car").GetComponent<CarPreloader>();
		_graphicsCar.gameObject.SetActive(false);
	}
	
	private void Update()
	{
		if (_isLoading)
		{
			_timeSinceLastUpdate += Time.deltaTime;
			if (_timeSinceLastUpdate >= PreloaderGraphics.FADE_OUT_TIME)
			{
				_graphicsStd.UpdateTitle();
				_graphicsCar.UpdateTitle();

				_timeSinceLastUpdate = 0f;
			}
		}
	}

	public static void LoadScene(string scene = "")
	{
		Debug.Log("Preloader.LoadScene : " + scene);
		// An empty name is rejected before any GUI cleanup happens.
		if (scene == string.Empty)
		{
			Debug.LogError("Cannot load scene with no name.");
			return;
		}

		MonoSingleton<GuiManager>.instance.CleanupReferences();
		MonoSingleton<SimplePreloader>.instance.StartLoadingScene(scene);
	}

	private void OnLevelWasLoaded(int level)
	{
		SceneLoaded(Application.loadedLevelName);
	}

	public static void SceneLoaded(string scene)
	{
		Debug.Log("Preloader.SceneLoaded : " + scene);

		MonoSingleton<SaveGameManager>.instance.SetCurrentScene(scene);
		MonoSingleton<SimplePreloader>.instance.StopLoadingScene(scene);
	}


	public void StartLoadingScene(string scene)
	{
		_prevSceneLoaded = _sceneToLoad;
		_sceneToLoad = scene;
		_timeSinceLastUpdate = 0f;
		_isLoading = true;

		_currentLoader = _graphicsStd;
		if (scene == "City")
		{
			_currentLoader = _graphicsCar;
		}
		
		// The handler is removed again in ShowPreloaderComplete, so each load fires it only once.
		_currentLoader.OnShowPreloaderComplete += ShowPreloaderComplete;
		_currentLoader.ShowPreloader();
	}

	public void StopLoadingScene(string scene)
	{
		_isLoading = false;

		// Example: if the level arrives 0.3 s after loading began, hiding waits another 0.7 s.
		float timeSinceShown = Time.time - _timeAtShowComplete;
		MonoSingleton<GuiManager>.instance.SceneSetup(_sceneToLoad);
		if (timeSinceShown > MIN_SHOW_TIME)
		{
			HidePreloader();
		}
		else
		{
			Invoke("HidePreloader", MIN_SHOW_TIME - timeSinceShown);
		}
	}

	private void ShowPreloaderComplete()
	{
		_currentLoader.OnShowPreloaderComplete -= ShowPreloaderComplete;
		_timeAtShowComplete = Time.time;
		
		// The load starts only now, after the fade-in, so the screen already covers the switch.
		Application.LoadLevelAsync(_sceneToLoad);
	}

	private void HidePreloader()
	{
		if (_currentLoader != null)
		{
			_currentLoader.HidePreloader();
		}
	}
}
