/*
 * Runs an options window. Each toggle flips a value on PlayerInfo.PlayerData, pushes it through
 * SyncManager, and redraws the labels with UpdateDisplay. Start caches the background, frame and
 * content children and hides them. ToggleWindow shows or hides them with a 0.6 s delay around the
 * frame animation. UpdateDisplay fills every label from the stored settings and starts
 * CheckVersion. If the server reports a higher version than the app's, CheckVersion makes the
 * version label a button that opens the store page.
 */
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Options : MonoBehaviour
{
	GameObject _background;
	GameObject _content;

	Animator _animator;

	Transform _contentTransform;

	void Start()
	{
		// Every other method uses these cached references, so Start must run first.
		_background = transform.Find("Fond").gameObject;
		_background.SetActive(false);
		_content = transform.Find("Cadre").gameObject;
		_contentTransform = _content.transform.Find("Contenu");
		_animator = _content.GetComponent<Animator>();

		_content.SetActive(false);
		_contentTransform.gameObject.SetActive(false);
	}

	public void ToggleWindow()
	{
		SoundEffectsManager.Current().Play("panneau selection");
		// The background's active state serves as the window's open or closed flag.
		if (_background.activeSelf)
		{
			// On closing, the content hides at once, while the frame and background hide after the
			// 0.6 s closing animation.
			_animator.SetTrigger("fermer");
			_contentTransform.gameObject.SetActive(false);
			this.ExecuteAfter(() =>
			{
				_background.SetActive(false);
				_content.SetActive(false);
			}, 0.6f);
		}
		else
		{
			_background.SetActive(true);
			_content.SetActive(true);
			this.ExecuteAfter(() =>
			{
				_contentTransform.gameObject.SetActive(true);
				// The labels are filled only once the content is visible again.
				UpdateDisplay();
			}, 0.6f);
		}
	}

	public void ToggleMenuAnimations()
	{
		SoundEffectsManager.Current().Play("talents selection");
		PlayerInfo.PlayerData.HideMenuAnimations = !PlayerInfo.PlayerData.HideMenuAnimations;
		SyncManager.Current().SyncCurrentData();
		UpdateDisplay();
	}

	public void ToggleTeamSelectionHelp()
	{
		SoundEffectsManager.Current().Play("talents selection");
		PlayerInfo.PlayerData.HideHeroSelectionHelp = !PlayerInfo.PlayerData.HideHeroSelectionHelp;
		SyncManager.Current().SyncCurrentData();
		UpdateDisplay();
	}

	public void ToggleFastLoading()
	{
		SoundEffectsManager.Current().Play("talents selection");
		PlayerInfo.PlayerData.FastLoading = !PlayerInfo.PlayerData.FastLoading;
		SyncManager.Current().SyncCurrentData();
		UpdateDisplay();
	}

	public void ToggleInGameHints()
	{
		SoundEffectsManager.Current().Play("talents selection");
		PlayerInfo.PlayerData.HideInGameHints = !PlayerInfo.PlayerData.HideInGameHints;
		SyncManager.Current().SyncCurrentData();
		UpdateDisplay();
	}

	public void ToggleMusic()
	{
		SoundEffectsManager.Current().Play("talents selection");
		// The volume cycles through 0, 1, 2, 3. From 3 it becomes 4 % 4 = 0.
		PlayerInfo.PlayerData.MusicVolume = (PlayerInfo.PlayerData.MusicVolume + 1) % 4;
		BackgroundMusicManager.Current().SetMusicVolumeTo(PlayerInfo.PlayerData.MusicVolume.Value);
		SyncManager.Current().SyncCurrentData();
		UpdateDisplay();
	}

	public void ToggleSFX()
	{
		PlayerInfo.PlayerData.SfxVolume = (PlayerInfo.PlayerData.SfxVolume + 1) % 4;
		BackgroundMusicManager.Current().SetSfxVolumeTo(PlayerInfo.PlayerData.SfxVolume.Value);
		SyncManager.Current().SyncCurrentData();
		UpdateDisplay();

		// Unlike the other toggles, which play their sound first, this one plays it after the new
		// SFX volume is set.
		SoundEffectsManager.Current().Play("talents selection");
	}

	public void ToggleBackground()
	{
		SoundEffectsManager.Current().Play("talents selection");

		// Cycles forest, volcano, random. Any other value, null included, goes to forest.
		switch (PlayerInfo.PlayerData.Background)
		{
			case "[forest]":
				PlayerInfo.PlayerData.Background = "[volcano]";
				break;
			case "[volcano]":
				PlayerInfo.PlayerData.Background = "[random]";
				break;
			default:
				PlayerInfo.PlayerData.Background = "[forest]";
				break;
		}

		SyncManager.Current().SyncCurrentData();
		UpdateDisplay();
	}

	public void ChangePlayerName(string name)
	{
		SoundEffectsManager.Current().Play("talents selection");
		PlayerInfo.PlayerData.Name = name;
		// This is the only toggle that passes true to SyncCurrentData.
		SyncManager.Current().SyncCurrentData(true);

		// NameManager is told to refresh the name it shows.
		FindObjectOfType<NameManager>().ForceUpdate();
		UpdateDisplay();
	}

	void UpdateDisplay()
	{
		DisplayOnOff(_contentTransform.Find("AnimationsButton").GetComponent<Text>(), !PlayerInfo.PlayerData.HideMenuAnimations);
		DisplayOnOff(_contentTransform.Find("HeroSelectionHelpButton").GetComponent<Text>(), !PlayerInfo.PlayerData.HideHeroSelectionHelp);
		DisplayOnOff(_contentTransform.Find("FastLoadingButton").GetComponent<Text>(), PlayerInfo.PlayerData.FastLoading);
		DisplayOnOff(_contentTransform.Find("InGameHintsButton").GetComponent<Text>(), !PlayerInfo.PlayerData.HideInGameHints);
		_contentTransform.Find("NameButton").GetComponent<InputField>().text = PlayerInfo.PlayerData.Name;

		// An empty background falls back to forest. The value is written to PlayerData but is not
		// synced here.
		if (string.IsNullOrEmpty(PlayerInfo.PlayerData.Background))
		{
			PlayerInfo.PlayerData.Background = "[forest]";
		}

		_contentTransform.Find("BackgroundButton").GetComponent<Text>().text = Translator.Get(PlayerInfo.PlayerData.Background);
		_contentTransform.Find("Version").GetComponent<Text>().text = string.Format("Version {0}", Application.version);

		_contentTransform.Find("MusicButton").ToggleAllChilds(false);
		// Each volume level has a child named by its number, 0 to 3. All children are hidden, and
		// then the one matching the level is shown.
		_contentTransform.Find("MusicButton").Find(string.Format("{0}", PlayerInfo.PlayerData.MusicVolume)).gameObject.SetActive(true);
		_contentTransform.Find("SoundButton").ToggleAllChilds(false);
		_contentTransform.Find("SoundButton").Find(string.Format("{0}", PlayerInfo.PlayerData.SfxVolume)).gameObject.SetActive(true);

		// Every redraw starts a new version check, so each toggle also starts one.
		StartCoroutine(CheckVersion());
	}

	IEnumerator CheckVersion()
	{
		var version = _contentTransform.Find("Version").gameObject;
		// Listeners are cleared first so that repeated checks do not pile up store links.
		version.GetComponent<Button>().onClick.RemoveAllListeners();
		var wwwVersion = new WWW(Globals.SERVER_BASE_URL + "api/Values");
		yield return wwwVersion;
		try
		{
			// Both values are parsed as JSON floats. A value that does not parse, such as a
			// three-part version, throws, and the empty catch leaves the label as it was.
			var storeVersion = JsonConvert.DeserializeObject<float>(wwwVersion.text);
			var currentVersion = JsonConvert.DeserializeObject<float>(Application.version);
			if (storeVersion > currentVersion)
			{
				version.GetComponent<Text>().text = Translator.Get("[NewVersion]");
				version.GetComponent<Button>().onClick.AddListener(() =>
				{
					Application.OpenURL("market://details?id=com.QuabeDor.CristalWar");
				});
			}
		}
		catch { }
	}

	void DisplayOnOff(Text textComponent, bool isOn)
	{
		// "On" shows as translated green text and "off" as translated red text.
		if (isOn)
		{
			textComponent.text = Translator.Get("[on]");
			textComponent.color = Color.green;
		}
		else
		{
			textComponent.text = Translator.Get("[off]");
			textComponent.color = Color.red;
		}
	}
}
