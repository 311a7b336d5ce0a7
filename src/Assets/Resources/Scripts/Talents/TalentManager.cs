/*
 * Shows its Text only while some hero still has talent points to spend, that is a NewTalents sum
 * below MaxTalents, rechecked every frame. After CheckRemainingTalents, the check is narrowed to
 * the hero with that id.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TalentManager
    : MonoBehaviour
{
    private int? _id;

    private void Update()
    {
        if (!_id.HasValue)
        {
            GetComponent<Text>().enabled = PlayerInfo.PlayerData.AllHeroes.Any(h => h.NewTalents.Sum() < h.MaxTalents);
        }
        else
        {
            GetComponent<Text>().enabled = PlayerInfo.PlayerData.AllHeroes.Any(h => h.Id == _id && h.NewTalents.Sum() < h.MaxTalents);
        }
    }

    public void CheckRemainingTalents(int id)
    {
        _id = id;
    }
}
