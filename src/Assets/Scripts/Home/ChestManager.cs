/*
 * Runs the reward chest popup: Display shows it and arms the button to open it. Ouvrir draws a
 * random item and a random quantity. It adds them to the bag, or pays crystals instead when the
 * bag has no room for a new kind of item. It then plays the open animation, calls the callback and
 * syncs data. After duration seconds the same button is rewired to Fermer, which resets the
 * animator and hides the popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChestManager : MonoBehaviour
{
    public float duration = 2.4f;
    private Animator _animator;
    private Transform _itemParent;
    private Button _button;
    /// <summary>
    /// Starts true so that Ouvrir does nothing until Display has armed the chest.
    /// </summary>
    private bool _hasBeenOpened = true;
    private System.Action _callback;

    void Start()
    {
        _animator = GetComponentInChildren<Animator>(true);
        _itemParent = transform.FindChildRecursively("objets");
        _button = GetComponentInChildren<Button>(true);
    }

    public static ChestManager Current()
    {
        return FindObjectOfType<ChestManager>();
    }

    public void Display(System.Action callback)
    {
        transform.Find("content").gameObject.SetActive(true);
        // Earlier listeners are removed so that one click triggers only one Ouvrir.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(() => Ouvrir());
        _hasBeenOpened = false;
        _callback = callback;
    }

    public void Ouvrir()
    {
        // Guards against a second open from repeated clicks before the listeners are cleared.
        if (_hasBeenOpened)
        {
            return;
        }
        _hasBeenOpened = true;

        _itemParent.DeleteAllChilds();
        _button.onClick.RemoveAllListeners();
        // The close listener is added only after duration seconds, so clicks during the opening do
        // nothing.
        StartCoroutine(AttachClose());

        // Weighted draw: each item's key is Cost times a uniform random value, and the smallest
        // key wins, so cheaper items are picked more often.
        var item = PlayerInfo.PlayerData.AllItems.OrderBy(i => i.Cost * UnityEngine.Random.value).First();
        // rand is 1 to 100: 100 gives 5 (1%), 96–99 give 3 (4%), 81–95 give 2 (15%), and the rest
        // give 1 (80%).
        var rand = UnityEngine.Random.Range(1, 101);
        var count = 1;
        if (rand > 99)
        {
            count = 5;
        }
        else if (rand > 95)
        {
            count = 3;
        }
        else if (rand > 80)
        {
            count = 2;
        }

        var isBagFull = IsBagFull(item);
        if (isBagFull)
        {
            PrefabManager.Instantiate<GameObject>("Prefabs/Items/Cristal", _itemParent);
            // Converted to money at 67% of cost per unit: 2 items costing 30 give round(40.2) =
            // 40.
            count = Mathf.RoundToInt(count * item.Cost * 0.67f);
            var moneyManager = MoneyManager.Current();
            // Without a MoneyManager in the scene, the money is written straight into player data.
            if (moneyManager != null)
            {
                moneyManager.Add(count);
            }
            else
            {
                PlayerInfo.PlayerData.CurrentMoney += count;
            }
        }
        else
        {
            PrefabManager.Instantiate<GameObject>(string.Format("Prefabs/Items/{0}", item.PrefabName), _itemParent);
            for (int i = 0; i < count; i++)
            {
                PlayerInfo.PlayerData.MyBag.Add(item);
            }
        }
        // For a full bag, count is now the money amount, so that number is what gets displayed.
        if (count > 1)
        {
            var amount = PrefabManager.Instantiate<GameObject>("Prefabs/Items/ItemAmount", _itemParent);
            amount.GetComponent<Text>().fontSize = 100;
            amount.GetComponent<Text>().text = count.ToString();
        }

        _animator.SetTrigger("ouvrir");
        // Display must have been called first, or _callback is null.
        _callback();
        SyncManager.Current().SyncCurrentData(true);
    }

    public void Fermer()
    {
        _button.onClick.RemoveAllListeners();
        _animator.Rebind();
        transform.FindChildRecursively("ouvre moi").gameObject.SetActive(true);
        _itemParent.DeleteAllChilds();
        transform.Find("content").gameObject.SetActive(false);
    }

    private IEnumerator AttachClose()
    {
        yield return new WaitForSeconds(duration);
        _button.onClick.AddListener(() => Fermer());
    }

    private bool IsBagFull(ItemData item)
    {
        // The bag is full only when the number of distinct item ids reaches BagSize and the item's
        // id is not already held. With BagSize 3 and ids {1,1,2,5}, a new 2 stacks, while a new 7
        // counts as full.
        return PlayerInfo.PlayerData.MyBag.GroupBy(i => i.Id).Count() >= PlayerInfo.PlayerData.BagSize && !PlayerInfo.PlayerData.MyBag.Any(i => i.Id == item.Id);
    }
}
