/*
 * Shows a hero's level on this Text when the hero is active. When it is not, it hides every Text
 * under the parent and shows its Images instead.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HeroLevelDisplay : MonoBehaviour
{
    public int heroId;

    void OnEnable()
    {
        this.UpdateLevel();
    }

    public void UpdateLevel()
    {
        // Single throws unless exactly one hero has heroId.
        var hero = PlayerInfo.PlayerData.AllHeroes.Single(h => h.Id == heroId);
        if (hero.IsActive)
        {
            GetComponent<Text>().text = hero.Level.ToString();
            this.ToggleTextsAndImage(true);
        }
        else
        {
            this.ToggleTextsAndImage(false);
        }
    }

    private void ToggleTextsAndImage(bool showTexts)
    {
        // Searches the parent's whole subtree, including inactive objects and this object itself,
        // so every Text and Image there is switched together.
        var texts = transform.parent.GetComponentsInChildren<Text>(true);
        foreach (var text in texts)
        {
            text.gameObject.SetActive(showTexts);
        }

        var images = transform.parent.GetComponentsInChildren<Image>(true);
        foreach (var image in images)
        {
            image.gameObject.SetActive(!showTexts);
        }
    }
}
