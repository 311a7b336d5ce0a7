/*
 * Manages the 18-slot item bag UI and the equipped item. Start chooses the bag, its size and the
 * selection, and blocks items outside home when AI items are off. Update redraws the slots
 * whenever the item count or bag size changes. SelectItem, EquipSelected and Unequip let the
 * player pick, equip or clear an item. The selection is written to player data at home or for a
 * non-guest, and to GuestPlayer otherwise.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class BagManager : MonoBehaviour
{
    public Transform equipped;
    public Button validateButton;
    public Button unequipButton;
    public Text description;
    public ItemData SelectedItem;
    public GameObject blockItems;
    private int _itemsCount;
    /// <summary>
    /// Starts null, so with a non-null MyBagSize the first Update redraws the bag even if it is
    /// empty.
    /// </summary>
    private int? _oldBagSize;
    private GameObject _selection;
    public List<ItemData> MyBag { get; set; }
    public int? MyBagSize { get; set; }

    void Start()
    {
        // Values assigned before Start are kept; only null ones fall back to player data.
        MyBag = MyBag ?? PlayerInfo.PlayerData.MyBag;
        MyBagSize = MyBagSize ?? PlayerInfo.PlayerData.BagSize;
        SelectedItem = SelectedItem ?? PlayerInfo.PlayerData.SelectedItem;
        Debug.Log(string.Format("Is Home: {0}, use items: {1}", Navigation.Current().IsHome(), AIManager.UseItems));

        // Outside home with AI items off, no item may be used, so the selection is cleared for
        // whichever player is active.
        if (!Navigation.Current().IsHome() && !AIManager.UseItems)
        {
            SelectedItem = null;
            if (blockItems != null)
            {
                blockItems.SetActive(true);
            }

            if (SelectionPerso.IsGuest)
            {
                GuestPlayer.SelectedItem = null;
            }
            else
            {
                PlayerInfo.PlayerData.SelectedItem = null;
            }
        }

        if (SelectedItem != null)
        {
            PrefabManager.Instantiate<GameObject>(string.Format("Prefabs/Items/{0}", SelectedItem.PrefabName), equipped);
            // Writes the selection back to player data at home or for a non-guest, and to
            // GuestPlayer otherwise.
            if (Navigation.Current().IsHome() || !SelectionPerso.IsGuest)
            {
                PlayerInfo.PlayerData.SelectedItem = SelectedItem;
            }
            else
            {
                GuestPlayer.SelectedItem = SelectedItem;
            }
        }

        if (description != null)
        {
            description.text = SelectedItem == null ? null : SelectedItem.Description;
        }
    }

    void Update()
    {
        var count = MyBag.Count();
        // The redraw is triggered only by a change in item count or bag size, not by every frame.
        if (_itemsCount != count || _oldBagSize != MyBagSize)
        {
            Debug.Log("Sac mis à jour");

            _oldBagSize = MyBagSize;
            _itemsCount = count;

            int i = 1;
            // One slot per distinct item id, in ascending id order, named "1", "2" and so on. Ids
            // {4,2,4} give slot 1 for id 2 and slot 2 for id 4, labeled "2".
            foreach (var items in MyBag.GroupBy(item => item.Id).OrderBy(item => item.Key))
            {
                var item = items.FirstOrDefault();
                var slot = transform.Find(string.Format("{0}", i++));
                for (int j = 0; j < slot.childCount; j++)
                {
                    Destroy(slot.GetChild(j).gameObject);
                }

                if (item != null)
                {
                    PrefabManager.Instantiate<GameObject>(string.Format("Prefabs/Items/{0}", item.PrefabName), slot);
                    var itemCount = items.Count();
                    if (itemCount > 1)
                    {
                        var amount = PrefabManager.Instantiate<GameObject>("Prefabs/Items/ItemAmount", slot);
                        amount.GetComponent<Text>().text = itemCount.ToString();
                    }
                }
            }

            // After the item slots, the rest up to 18 are cleared, and those numbered above
            // MyBagSize get a lock. With 2 groups and size 10, slots 3–10 are empty and 11–18 are
            // locked.
            for (int j = i; j <= 18; j++)
            {
                // i advances with j here, so the slot name equals j.
                var slot = transform.Find(string.Format("{0}", i++));
                slot.DeleteAllChilds();

                if (MyBagSize != null && j > MyBagSize)
                {
                    PrefabManager.Instantiate<GameObject>("Prefabs/Items/Lock", slot);
                }
            }
        }
    }


    public void SelectItem(int index)
    {
        Debug.Log($"Item {index} selected");
        Destroy(_selection);
        // Uses the same grouping and ordering as Update, so a 0-based index matches slot index +
        // 1.
        var bag = (from item in MyBag group item by item.Id into items orderby items.Key select items).ToArray();
        // Any index past the last group, such as int.MaxValue from Unequip and EquipSelected,
        // clears the selection.
        if (index >= bag.Count())
        {
            SelectedItem = null;
            validateButton?.gameObject?.SetActive(false);
            unequipButton?.gameObject?.SetActive(true);
        }
        else
        {
            SelectedItem = bag[index].First();
            if (validateButton != null)
            {
                validateButton.gameObject.SetActive(true);
                unequipButton?.gameObject?.SetActive(false);
                var slot = transform.Find($"{index + 1}");
                _selection = PrefabManager.Instantiate<GameObject>("Prefabs/Items/Selection", slot);
                _selection.transform.SetAsFirstSibling();

                // The description and selection marker are updated only when a validate button
                // exists.
                description.text = Translator.Get(SelectedItem.Description);
            }
        }
    }

    public void Unequip()
    {
        equipped.DeleteAllChilds();
        if (Navigation.Current().IsHome() || !SelectionPerso.IsGuest)
        {
            PlayerInfo.PlayerData.SelectedItem = null;
            // Only player data is synced; a guest selection stays local.
            SyncManager.Current().SyncCurrentData();
        }
        else
        {
            GuestPlayer.SelectedItem = null;
        }
        this.SelectItem(int.MaxValue);
    }

    public void EquipSelected()
    {
        equipped.DeleteAllChilds();
        if (SelectedItem != null)
        {
            PrefabManager.Instantiate<GameObject>(string.Format("Prefabs/Items/{0}", SelectedItem.PrefabName), equipped);
        }
        if (Navigation.Current().IsHome() || !SelectionPerso.IsGuest)
        {
            PlayerInfo.PlayerData.SelectedItem = SelectedItem;
            SyncManager.Current().SyncCurrentData();
        }
        else
        {
            GuestPlayer.SelectedItem = SelectedItem;
        }
        this.SelectItem(int.MaxValue);
    }

}
