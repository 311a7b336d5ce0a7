/*
 * Destroys this helper object at start when player data says the hero selection help is hidden.
 */
using UnityEngine;

public class HeroSelectionHelper : MonoBehaviour
{
    void Start()
    {
        if (PlayerInfo.PlayerData.HideHeroSelectionHelp)
        {
            Destroy(this.gameObject);            
        }
    }

}
