/*
 * Steps through a fixed list of scenes for the chosen game mode. The list and the position in it
 * are static, so they survive scene loads. Each Initialize method clears the shared
 * ArcadeLevelManager and AIManager flags, sets the flags for its mode, builds a list that starts
 * at Home, and calls LoadNext to reach the second entry. Load shows a loading panel, maps the enum
 * to a scene name, waits five seconds unless fast loading is on, and then loads the scene.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Navigation : MonoBehaviour
{
	public bool displayLoadingOnStart;

	enum SCENE
	{
		Home,
		Selection,
		GuestSelection,
		Play,
	}

	/// <summary>
	/// Static so they outlive this component, which Current finds again in each scene.
	/// </summary>
	static SCENE[] _scenes;
	static int _currentIndex;

	void Start()
	{
		if (displayLoadingOnStart)
		{
			DisplayLoadingPanel(true, true);
		}
	}

	public static Navigation Current() { return FindObjectOfType<Navigation>(); }
	public bool IsHome()
	{
		// No list yet means no mode has been chosen, and that counts as being home.
		if (_scenes == null || !_scenes.Any())
		{
			return true;
		}
		return _scenes[_currentIndex] == SCENE.Home;
	}

	/// <summary>
	/// LoadNext and LoadPrevious move the index before reading it. For Home, Selection, Play,
	/// LoadNext from index 0 loads Selection.
	/// </summary>
	public void LoadFirst() { StartCoroutine(Load(_scenes[_currentIndex = 0])); }
	public void LoadCurrent() { StartCoroutine(Load(_scenes[_currentIndex])); }
	public void LoadNext() { StartCoroutine(Load(_scenes[++_currentIndex])); }
	public void LoadPrevious() { StartCoroutine(Load(_scenes[--_currentIndex])); }
	/// <summary>
	/// Every list built here has Home at index 0, so IsHome agrees after this call.
	/// </summary>
	public void LoadHome() { _currentIndex = 0; StartCoroutine(Load(SCENE.Home)); }

	/// <summary>
	/// Clears every mode flag so that a mode chosen earlier does not carry into the next.
	/// </summary>
	void InitializeAll()
	{
		ArcadeLevelManager.isLocalMatch = false;
		ArcadeLevelManager.isArcadeMode = false;
		ArcadeLevelManager.isTrainingMode = false;

		AIManager.IsNetwork = false;
		AIManager.TutorialLevel = -1;
		AIManager.UseItems = false;
	}

	public void InitializeArcade()
	{
		InitializeAll();

		ArcadeLevelManager.isArcadeMode = true;

		AIManager.level = ArcadeLevelManager.GetAiLevel();
		AIManager.UseItems = true;

		InitializeSinglePlayer();
		LoadNext();
	}

	public void InitializeTraining()
	{
		InitializeAll();

		ArcadeLevelManager.isTrainingMode = true;
		AIManager.UseItems = true;

		InitializeSinglePlayer();
		LoadNext();
	}

	public void InitializeLocalMatch(bool withItems = true)
	{
		InitializeAll();

		ArcadeLevelManager.isLocalMatch = true;

		AIManager.level = AIPlayer.AI_LEVEL.None;
		AIManager.UseItems = withItems;

		_scenes = new SCENE[]
		{
			SCENE.Home, SCENE.Selection, SCENE.GuestSelection, SCENE.Play
		};
		_currentIndex = 0;

		LoadNext();
	}

	void InitializeSinglePlayer()
	{
		_scenes = new SCENE[]
		{
			SCENE.Home, SCENE.Selection, SCENE.Play
		};
		_currentIndex = 0;
	}

	public void InitializeNetwork(bool withItems = true)
	{
		InitializeAll();

		AIManager.IsNetwork = true;

		AIManager.level = AIPlayer.AI_LEVEL.None;
		AIManager.UseItems = withItems;

		// When not connected, data is synced first and the scene advances only on success. On
		// failure an alert shows and no scene loads.
		if (!SyncManager.StaticIsConnected)
		{
			SyncManager.Current().SyncCurrentData((success, message) =>
			{
				if (success)
				{
					InitializeSinglePlayer();
					LoadNext();
				}
				else
				{
					if (string.IsNullOrEmpty(message))
					{
						// Fallback key for when the sync gives no message. It goes through
						// Translator like any other message.
						message = "Cannot connect to destination host";
					}
					AlertTool.Current().Display(Translator.Get(message), 3, false);
				}
			});
		}
		else
		{
			InitializeSinglePlayer();
			LoadNext();
		}

	}

	public void InitializeTutorial()
	{
		InitializeAll();

		AIManager.TutorialLevel = 1;
		AIManager.UseItems = true;

		_scenes = new SCENE[]
		{
			SCENE.Home, SCENE.Play
		};
		_currentIndex = 0;

		LoadNext();
	}

	public void DisplayLoadingPanel(bool show = true, bool animatedLogo = false)
	{
		var canvases = FindObjectsOfType<Canvas>();
		// The canvas named Dynamic Canvas is preferred, and otherwise the last canvas found is
		// used.
		var dynamicCanvas = canvases.FirstOrDefault(c => c.name == "Dynamic Canvas")?.transform;
		if (dynamicCanvas == null)
		{
			dynamicCanvas = canvases.Last().transform;
		}
		// Looking the panel up by name means repeated calls reuse one panel instead of stacking
		// copies.
		var loadingTransform = dynamicCanvas.Find("LoadingPanel");

		if (show && loadingTransform == null)
		{
			var loadingPanel = PrefabManager.Instantiate<GameObject>("Prefabs/LoadingPanel", dynamicCanvas);
			loadingPanel.name = "LoadingPanel";
			if (animatedLogo)
			{
				loadingPanel.transform.FindChildRecursively("Tricks Label").gameObject.SetActive(false);
				loadingPanel.transform.FindChildRecursively("Tricks").gameObject.SetActive(false);
			}
			else
			{
				loadingPanel.transform.GetChild(0).gameObject.SetActive(false);
				// Random.Range with int bounds excludes the upper bound, so one of children 1 to 6
				// is shown.
				loadingPanel.transform.GetChild(UnityEngine.Random.Range(1, 7)).gameObject.SetActive(true);
			}
		}
		else if (!show && loadingTransform != null)
		{
			Destroy(loadingTransform.gameObject);
		}
	}

	IEnumerator Load(SCENE scene)
	{
		DisplayLoadingPanel();

		string sceneName = null;
		switch (scene)
		{
			case SCENE.Home:
				sceneName = "MenuPrincipal";
				break;
			case SCENE.Selection:
				// Both selection entries load the same scene, and the static IsGuest flag tells
				// that scene which player is choosing.
				SelectionPerso.IsGuest = false;
				sceneName = "TestSelectionEquipe";
				break;
			case SCENE.GuestSelection:
				SelectionPerso.IsGuest = true;
				sceneName = "TestSelectionEquipe";
				break;
			case SCENE.Play:
				sceneName = "1PlayerTraining";
				break;
		}

		BackgroundMusicManager.Current()?.WillLoadScene(sceneName);

		if (!PlayerInfo.PlayerData.FastLoading)
		{
			// This wait is skipped when FastLoading is on.
			yield return new WaitForSeconds(5f);
		}

		SceneManager.LoadScene(sceneName);
	}
}
