/*
 * Toggles the player's crystal skin between "Eggs" and "Gems", syncs the player data, and
 * refreshes the egg or gem sprite on every active switch in the scene. The sprite is also reloaded
 * each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CristalTypeSwitch : MonoBehaviour
{
    public Sprite egg;
    public Sprite gem;

    private void OnEnable()
    {
        LoadImage();
    }

    public void SwitchType()
    {
        // Any value other than "Eggs", null included, switches to "Eggs".
        if (PlayerInfo.PlayerData.CristalSkinType == "Eggs")
            PlayerInfo.PlayerData.CristalSkinType = "Gems";
        else
            PlayerInfo.PlayerData.CristalSkinType = "Eggs";
        SyncManager.Current().SyncCurrentData(false);

        foreach (CristalTypeSwitch cristalTypeSwitch in FindObjectsOfType<CristalTypeSwitch>())
            cristalTypeSwitch.LoadImage();
    }

    public void LoadImage()
    {
        if (PlayerInfo.PlayerData.CristalSkinType == "Eggs")
        {
            GetComponentInChildren<Image>().sprite = egg;
        }
        else
        {
            GetComponentInChildren<Image>().sprite = gem;
        }
    }
}
