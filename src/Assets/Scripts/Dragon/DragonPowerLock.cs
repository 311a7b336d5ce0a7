/*
 * Hides this object's lock Image while the dragon power at position id minus one is active, and
 * shows it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragonPowerLock : MonoBehaviour
{
    public int id;

    void OnEnable()
    {
        this.ToggleLock(PlayerInfo.PlayerData.AllDragonsPower[id - 1].IsActive);
    }

    /// <summary>
    /// The lock image is visible only when isActive is false.
    /// </summary>
    public void ToggleLock(bool isActive)
    {
        GetComponent<Image>().enabled = !isActive;
    }
}
