/*
 * Activates one child Background on start, using the arcade level's setting when it is non-null
 * and the player's saved setting otherwise. A null, empty or "[random]" value picks a random
 * child, "[forest]" picks the first child, "[volcano]" picks the second, and any other value
 * activates none.
 */
using UnityEngine;

public class BackgroundLoader : MonoBehaviour
{
    private void Start()
    {
        Background[] backgroundsInChildren = GetComponentsInChildren<Background>(true);
        var randomBackgroundIndex = Random.Range(0, backgroundsInChildren.Length);

        string backgroundToUse = ArcadeLevelManager.background ?? PlayerInfo.PlayerData.Background;
        if (string.IsNullOrEmpty(backgroundToUse) || backgroundToUse == "[random]")
        {
            backgroundsInChildren[randomBackgroundIndex].gameObject.SetActive(true);
        }
        else
        {
            switch (backgroundToUse)
            {
                case "[forest]":
                    backgroundsInChildren[0].gameObject.SetActive(true);
                    break;
                case "[volcano]":
                    backgroundsInChildren[1].gameObject.SetActive(true);
                    break;
            }
        }
    }
}
