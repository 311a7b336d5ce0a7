/*
 * Holds static AI settings shared across the game; SetLevel clears the network flag and casts an
 * integer to the difficulty.
 */
using UnityEngine;

public class AIManager : MonoBehaviour {
	public static AIPlayer.AI_LEVEL level = AIPlayer.AI_LEVEL.Easy;
	public static bool IsNetwork;
	public static int TutorialLevel;
	public static bool UseItems;

	public void SetLevel(int iLevel) {
		IsNetwork = false;
		level = (AIPlayer.AI_LEVEL)iLevel;
	}
}
