using UnityEngine;
using UnityEngine.Events;

public class SFGooLevelLoader : MonoBehaviour
{
	// How long the loading screen stays up after the level has loaded.
	public float LoadingScreenTime = 0.5f;

	private static SFGooLevelLoader _instance;

	private UnityAction _onLoaded;
	private bool _loading;
	private bool _loaded;
	private bool _showLoadingScreen;
	private float _disableTime;

	public static SFGooLevelLoader GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType<SFGooLevelLoader>();
			if (_instance == null)
			{
				_instance = new GameObject("SFGooLevelLoader").AddComponent<SFGooLevelLoader>();
			}
			DontDestroyOnLoad(_instance.gameObject);
		}
		return _instance;
	}

	public void LoadLevel(string levelName, UnityAction onLoaded = null, bool showLoadingScreen = true)
	{
		_onLoaded = onLoaded;
		_showLoadingScreen = showLoadingScreen;
		_loading = true;
		_loaded = false;
		Application.LoadLevel(levelName);
	}

	private void OnLevelWasLoaded(int level)
	{
		if (!_loading)
		{
			return;
		}
		_loaded = true;
		_disableTime = Time.unscaledTime + (_showLoadingScreen ? LoadingScreenTime : 0f);
		SFSingleton<SFMusicThemeManager>.Instance.NotifyLevelWasLoaded();
	}

	// The loader goes away once the loaded level has started, after the frame's updates have shown its
	// screens: the map waits for LevelLoaderDisabled.
	private void LateUpdate()
	{
		if (!_loaded || Time.unscaledTime < _disableTime)
		{
			return;
		}
		_loading = false;
		_loaded = false;
		UnityAction onLoaded = _onLoaded;
		_onLoaded = null;
		SFEventDelegator.Broadcast(SFEventDelegator.SFCallback.LevelLoaderDisabled);
		if (onLoaded != null)
		{
			onLoaded();
		}
	}
}
