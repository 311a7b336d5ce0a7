/*
 * When enabled, writes the name and cost, with a "c" suffix, of the item whose Id equals id into
 * the "Nom" and "prix" children.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ItemDescriptor : MonoBehaviour
{
    public int id;

    private void OnEnable()
    {
        var item = PlayerInfo.PlayerData.AllItems.Single(i => i.Id == id);
        transform.Find("Nom").GetComponent<Text>().text = item.Name;
        transform.Find("prix").GetComponent<Text>().text = $"{item.Cost}c";
    }
}
