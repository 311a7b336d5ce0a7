/*
 * Shows MaxTalents minus the sum of NewTalents for the hero with heroId, or the total over all
 * heroes when heroId is 0.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TalentCount : MonoBehaviour
{
    public int heroId;

    private void Start()
    {
        UpdateText();
    }

    private void OnEnable()
    {
        UpdateText();
    }

    public void UpdateText()
    {
        var noOfTalents = PlayerInfo.PlayerData.AllHeroes
            .Where(h => heroId == 0 || h.Id == heroId)
            .Sum(h => h.MaxTalents - h.NewTalents.Sum());

        // Includes inactive components, so the label is still found after the line below has
        // hidden the children.
        GetComponentInChildren<Text>(true).text = noOfTalents.ToString();
        // Children stay visible only while the count is positive.
        transform.ToggleAllChilds(noOfTalents > 0);
    }
}
