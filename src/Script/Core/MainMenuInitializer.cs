/*
 * Resets static mode flags when the main menu starts; LaunchTutorial stores the chosen tutorial
 * level before loading the training scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenuInitializer : MonoBehaviour
{
	void Start()
	{
		ArcadeLevelManager.isLocalMatch = false;
		ArcadeLevelManager.isArcadeMode = true;
		AIManager.IsNetwork = false;
		AIManager.TutorialLevel = 0;
		AIManager.level = AIPlayer.AI_LEVEL.None;
	}

	public void LaunchTutorial(int tutorialLevel)
	{
		AIManager.TutorialLevel = tutorialLevel;
		SceneManager.LoadScene("1PlayerTraining", LoadSceneMode.Single);
	}
}
