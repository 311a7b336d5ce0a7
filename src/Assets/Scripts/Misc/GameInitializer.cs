/*
 * Awake replaces the default player, crystal manager, hero manager and game manager components
 * under Player1 and Player2 with scripted, network or guest variants, chosen from the AIManager
 * tutorial, network and level settings. Each Switch method copies inspector settings from the
 * existing component onto the newly added one and then destroys the old one. A new component must
 * therefore be added before its Switch call, while both exist. InitializeLocalNetwork does the
 * same for Player2 with simulated and AI variants.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameInitializer : MonoBehaviour {
	
	#region MONOBEHAVIOUR_METHODS

	void Awake() {
		// Clears cached prefabs and frees unused assets before the scene's components are rebuilt.
		PrefabManager.Clear();
		Resources.UnloadUnusedAssets();
		
		// The network hubs stay enabled only in network games and are disabled in every other
		// mode.
		TalkingHub.Current().enabled = AIManager.IsNetwork;
		ListeningHub.Current().enabled = AIManager.IsNetwork;
		LobbyHub.Current().enabled = AIManager.IsNetwork;

		// The tutorial check comes first, so a tutorial level wins even when IsNetwork is also
		// set.
		if(AIManager.TutorialLevel > 0) {
			ScriptedPlayer newPlayer1 = transform.Find("Player1").gameObject.AddComponent<ScriptedPlayer>();
			SwitchPlayerComponent("Player1", newPlayer1);
			
			ScriptedPlayer newPlayer2 = transform.Find("Player2").gameObject.AddComponent<ScriptedPlayer>();
			SwitchPlayerComponent("Player2", newPlayer2);
			
			ScriptedCristalManager newCM1 = transform.Find("Player1/CristalManager").gameObject.AddComponent<ScriptedCristalManager>();
			SwitchCristalManagerComponent("Player1", newCM1);
			
			ScriptedCristalManager newCM2 = transform.Find("Player2/CristalManager").gameObject.AddComponent<ScriptedCristalManager>();
			SwitchCristalManagerComponent("Player2", newCM2);
			
			ScriptedHeroManager newHM1 = transform.Find("Player1/HeroManager").gameObject.AddComponent<ScriptedHeroManager>();
			SwitchHeroManagerComponent("Player1", newHM1);
			
			ScriptedHeroManager newHM2 = transform.Find("Player2/HeroManager").gameObject.AddComponent<ScriptedHeroManager>();
			SwitchHeroManagerComponent("Player2", newHM2);
			
			// A tutorial level other than 1 or 2 keeps the existing GameManager, even though both
			// players and their managers were already replaced.
			ScriptedGameManager newGM = null;
			if(AIManager.TutorialLevel == 1) {
				newGM = gameObject.AddComponent<TutorialGameManager>();
			} else if(AIManager.TutorialLevel == 2) {
				newGM = gameObject.AddComponent<Tutorial2GameManager>();
			}
			if(newGM != null) {
				SwitchGameManagerComponent(newGM);
			}
		}else if(AIManager.IsNetwork) {
			NetworkPlayer newPlayer1 = transform.Find("Player1").gameObject.AddComponent<NetworkPlayer>();
			// Of the two network players, only Player1 gets isPlayer set to true.
			newPlayer1.isPlayer = true;
			SwitchPlayerComponent("Player1", newPlayer1);
			
			NetworkPlayer newPlayer2 = transform.Find("Player2").gameObject.AddComponent<NetworkPlayer>();
			newPlayer2.isPlayer = false;
			SwitchPlayerComponent("Player2", newPlayer2);
			
			CristalManager newCM1 = transform.Find("Player1/CristalManager").gameObject.AddComponent<NetworkCristalManager>();
			SwitchCristalManagerComponent("Player1", newCM1);
			
			CristalManager newCM2 = transform.Find("Player2/CristalManager").gameObject.AddComponent<NetworkCristalManager>();
			SwitchCristalManagerComponent("Player2", newCM2);
			
			HeroManager newHM1 = transform.Find("Player1/HeroManager").gameObject.AddComponent<NetworkHeroManager>();
			SwitchHeroManagerComponent("Player1", newHM1);

			HeroManager newHM2 = transform.Find("Player2/HeroManager").gameObject.AddComponent<NetworkHeroManager>();
			SwitchHeroManagerComponent("Player2", newHM2);

			GameManager newGM = gameObject.AddComponent<NetworkGameManager>();
			SwitchGameManagerComponent(newGM);
		} else if (AIManager.level == 0) {
			Player newPlayer2 = transform.Find("Player2").gameObject.AddComponent<GuestPlayer>();
			SwitchPlayerComponent("Player2", newPlayer2);


			CristalManager newCM2 = transform.Find("Player2/CristalManager").gameObject.AddComponent<CristalManager>();
			SwitchCristalManagerComponent("Player2", newCM2);

			HeroManager newHM2 = transform.Find("Player2/HeroManager").gameObject.AddComponent<HeroManager>();
			SwitchHeroManagerComponent("Player2", newHM2);

		}
	}
	#endregion

	/// <summary>
	/// Searches the scene on every call, so callers get whichever GameInitializer is currently
	/// loaded.
	/// </summary>
	public static GameInitializer Current() {
		return FindObjectOfType<GameInitializer>();
	}

	/// <summary>
	/// Switches Player2 to simulated and AI components after the scene has already started. The
	/// first yield waits one frame before Initialize is called on the new player.
	/// </summary>
	public IEnumerator InitializeLocalNetwork() {
		TalkingHub.Current().enabled = false;
		ListeningHub.Current().enabled = false;
		LobbyHub.Current().enabled = false;

		SimulatedPlayer newPlayer = transform.Find("Player2").gameObject.AddComponent<SimulatedPlayer>();
		SwitchPlayerComponent("Player2", newPlayer);

		AICristalManager newCM = transform.Find("Player2/CristalManager").gameObject.AddComponent<AICristalManager>();
		SwitchCristalManagerComponent("Player2", newCM);
		
		AIHeroManager newHM = transform.Find("Player2/HeroManager").gameObject.AddComponent<AIHeroManager>();
		SwitchHeroManagerComponent("Player2", newHM);

		yield return null;
		
		newPlayer.Initialize();

		yield return null;
	}
	
	#region SWITCH_COMPONENTS
	
	/// <summary>
	/// Copies the scene references from the old player and labels the new player with the
	/// translated guest name, both on the player and on the matching name Text in Static Canvas. It
	/// also points GameManager at the new player. Any name other than "Player1" is treated as
	/// Player2.
	/// </summary>
	private void SwitchPlayerComponent(string playerName, Player newPlayer) {
		Player oldPlayer = transform.Find(playerName).GetComponent<Player>();
		newPlayer.cameraAnimatorTrigger = oldPlayer.cameraAnimatorTrigger;
		newPlayer.dragonX = oldPlayer.dragonX;
		newPlayer.lifeManager = oldPlayer.lifeManager;
		newPlayer.powerIcon = oldPlayer.powerIcon;
		
		newPlayer.displayName = Translator.Get("[Guest]");
		GameObject.Find("Static Canvas").transform.Find(playerName+"Name").GetComponent<Text>().text = Translator.Get("[Guest]");

		Destroy(oldPlayer);
		if(playerName == "Player1") {
			GetComponent<GameManager>().Player1 = newPlayer;
		} else {
			GetComponent<GameManager>().Player2 = newPlayer;
		}
	}

	/// <summary>
	/// Only teamData is carried over to the new hero manager.
	/// </summary>
	private void SwitchHeroManagerComponent(string playerName, HeroManager newHM) {
		HeroManager oldHM = transform.Find(playerName).Find("HeroManager").GetComponent<HeroManager>();
		newHM.teamData = oldHM.teamData;

		Destroy(oldHM);
	}
	private void SwitchCristalManagerComponent(string playerName, CristalManager newCM) {
		CristalManager oldCM = transform.Find(playerName).Find("CristalManager").GetComponent<CristalManager>();
		// Builds a fresh array and copies it element by element, so the new manager does not share
		// the old manager's array instance.
		newCM.cristalPrefabs = new Cristal[oldCM.cristalPrefabs.Length];
		for(int i=0; i<oldCM.cristalPrefabs.Length; i++) {
			newCM.cristalPrefabs[i] = oldCM.cristalPrefabs[i];
		}
		newCM.rows = oldCM.rows;
		newCM.columns = oldCM.columns;
		newCM.destructionDuration = oldCM.destructionDuration;
		newCM.fallDuration = oldCM.fallDuration;
		newCM.cheer = oldCM.cheer;

        Destroy(oldCM);
	}
	
	/// <summary>
	/// Copies Player1 and Player2 from the old GameManager, so the player switches must run before
	/// this call to pass on the new players, as they do in Awake.
	/// </summary>
	private void SwitchGameManagerComponent(GameManager newGM) {
		GameManager oldGM = GetComponent<GameManager>();
		
		newGM.timer = oldGM.timer;
		newGM.MaxActionsPerTurn = oldGM.MaxActionsPerTurn;
		newGM.infoPanel = oldGM.infoPanel;
		newGM.victoryPanel = oldGM.victoryPanel;
		newGM.playerPerRound = oldGM.playerPerRound;
		newGM.Player1 = oldGM.Player1;
		newGM.Player2 = oldGM.Player2;

		// Redirects the on-screen Timer to the new manager so it stops referring to the one being
		// destroyed.
		GameObject.Find("Static Canvas").transform.Find("Timer").GetComponent<Timer>().gameManager = newGM;

		Destroy(oldGM);
	}
	#endregion

	
}
