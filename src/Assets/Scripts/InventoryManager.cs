/*
 * Runs the shop screen, where the player buys merchant items and sells bag items against a pending
 * copy of their money and bag. Enable must run first: it caches the money label and loads _money
 * and _tempBag from PlayerInfo.PlayerData. It also hands _tempBag to bagManager, so the bag view
 * shows pending changes. SelectFromMerchant and SelectFromBag set _selectedItem, which Buy, Sell
 * and the description read. Buy and Sell change only the pending state and set
 * _hasMadeTransaction. ValidateTransaction then asks through warningTool whether to commit that
 * state to PlayerData and sync it or to discard it, and in both cases reloads through Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InventoryManager : MonoBehaviour
{
    public Text fullDescriptionText;
    public Button buyButton;
    public Button deleteButton;
    public Transform bagSelector;
    public Transform merchantSelector;
    public WarningTool warningTool;
    public AlertTool alertTool;
    public MoneyManager moneyManager;
    public BagManager bagManager;
    public HorizontalSwipingMenu swipingMenu;
    public Transform validationButton;
    public GameObject iconBlocker;

    /// <summary>
    /// Item shown in the description; set either from the merchant list or from a bag slot.
    /// </summary>
    private ItemData _selectedItem;
    /// <summary>
    /// Index of the selected distinct bag group. It is null when the selection came from the
    /// merchant or from an empty slot, and then Sell and EquipSelected do nothing.
    /// </summary>
    private int? _selectedBagSlot;
    private List<ItemData> _tempBag;
    private Text _moneyText;
    /// <summary>
    /// Pending balance; PlayerData.CurrentMoney changes only when a transaction is confirmed.
    /// </summary>
    private double _money;
    /// <summary>
    /// Set by Buy or Sell and cleared by Initialize; it blocks equipping and makes
    /// ValidateTransaction ask for confirmation.
    /// </summary>
    private bool _hasMadeTransaction;

    public void Enable()
    {
        _moneyText = moneyManager.GetComponentInChildren<Text>();
        Initialize();
    }

    /// <summary>
    /// Resets all pending state from PlayerData. It runs on Enable and after a confirmed or
    /// declined transaction, so anything bought or sold but not confirmed is dropped.
    /// </summary>
    private void Initialize()
    {
        iconBlocker.SetActive(false);
        _money = PlayerInfo.PlayerData.CurrentMoney;
        _moneyText.text = $"{_money}";
        // A new list, so Add and Remove on the pending bag leave PlayerData.MyBag untouched until
        // confirmation.
        _tempBag = new List<ItemData>(PlayerInfo.PlayerData.MyBag);
        bagManager.MyBag = _tempBag;
        bagManager.MyBagSize = PlayerInfo.PlayerData.BagSize;
        bagManager.SelectedItem = PlayerInfo.PlayerData.SelectedItem;
        _hasMadeTransaction = false;
        validationButton.Find("Text").gameObject.SetActive(false);
        validationButton.Find("Image").gameObject.SetActive(true);
    }

    public void SelectFromMerchant(int id)
    {
        SoundEffectsManager.Current().Play("selectin objet");

        _selectedBagSlot = null;
        // Single throws unless exactly one item has this id.
        _selectedItem = PlayerInfo.PlayerData.AllItems.Single(i => i.Id == id);

        UpdateFullDescriptionText();
        buyButton.interactable = true;
        deleteButton.interactable = false;
        bagSelector.gameObject.SetActive(false);
        merchantSelector.gameObject.SetActive(true);

        // Moves the merchant highlight onto the sibling ItemDescriptor whose id matches.
        Transform itemGO = merchantSelector.parent.GetComponentsInChildren<ItemDescriptor>().First(x => x.id == id).transform;
        merchantSelector.CopyFrom(itemGO);

        bagManager.SelectItem(int.MaxValue);
    }

    public void SelectFromBag(int slot)
    {
        SoundEffectsManager.Current().Play("selectin objet");

        // Bag slots are the distinct item ids in ascending order, so copies of one item share a
        // slot; e.g. ids [5, 2, 5] give slot 0 = id 2 and slot 1 = id 5.
        var distinctBag = _tempBag.GroupBy(i => i.Id).OrderBy(item => item.Key).ToArray();
        // A slot past the last group is empty, so the selection is cleared and both actions are
        // disabled.
        if (slot >= distinctBag.Count())
        {
            _selectedBagSlot = null;
            _selectedItem = null;

            buyButton.interactable = false;
            deleteButton.interactable = false;
            bagSelector.gameObject.SetActive(false);
            merchantSelector.gameObject.SetActive(false);
        }
        else
        {
            _selectedBagSlot = slot;
            _selectedItem = distinctBag[slot].Last();

            buyButton.interactable = false;
            deleteButton.interactable = true;
            bagSelector.gameObject.SetActive(true);
            merchantSelector.gameObject.SetActive(false);

            // Bag slot objects are named from 1, hence slot + 1.
            Transform itemGO = bagSelector.parent.Find($"{slot + 1}");
            bagSelector.CopyFrom(itemGO);
        }

        bagManager.SelectItem(slot);
        UpdateFullDescriptionText();
    }

    public void Buy()
    {
        if (_selectedItem == null) return;

        SoundEffectsManager.Current().Play("panneau selection");

        // The flag and validation text are set before the checks below, so a purchase refused by
        // an alert still counts as a transaction.
        _hasMadeTransaction = true;
        iconBlocker.SetActive(true);
        validationButton.Find("Text").gameObject.SetActive(true);
        validationButton.Find("Image").gameObject.SetActive(false);

        var distinctBag = _tempBag.GroupBy(i => i.Id).ToArray();
        // A new id needs a free slot, while an id already in the bag stacks into its group and
        // item 43 takes no slot. E.g. with size 6 and 6 distinct ids, only repeats of those ids
        // pass.
        if (_selectedItem.Id != 43 && !distinctBag.Select(x => x.Key).Contains(_selectedItem.Id) && distinctBag.Count() >= bagManager.MyBagSize)
        {
            alertTool.Display(Translator.Get("[BagIsFull]"));
        }
        else if (_selectedItem.Cost > _money)
        {
            alertTool.Display(Translator.Get("[NotEnoughMoney]"));
        }
        else if (_selectedItem.Id == 43 && bagManager.MyBagSize == 18)
        {
            alertTool.Display(Translator.Get("[MaxBagSlots]"));
        }
        else
        {
            _money -= _selectedItem.Cost;
            _moneyText.text = $"{_money}";
            // Buying item 43 raises the pending bag size by 3 instead of adding an entry.
            if (_selectedItem.Id == 43)
            {
                bagManager.MyBagSize += 3;
            }
            else
            {
                _tempBag.Add(_selectedItem);
            }
        }
    }

    public void Sell()
    {
        if (!_selectedBagSlot.HasValue) return;

        SoundEffectsManager.Current().Play("panneau selection");

        _hasMadeTransaction = true;
        iconBlocker.SetActive(true);
        validationButton.Find("Text").gameObject.SetActive(true);
        validationButton.Find("Image").gameObject.SetActive(false);
        // Removes one entry. If it was the group's last copy, the slot empties and later groups
        // shift down by one.
        _tempBag.Remove(_selectedItem);

        // Sale refunds 67% of the cost, rounded: cost 10 gives 6.7, so 7.
        _money += Mathf.RoundToInt(_selectedItem.Cost * 0.67f);
        _moneyText.text = $"{_money}";

        // Reselects the same index to refresh buttons and highlight; it now shows the next group,
        // or clears if that index is past the end.
        SelectFromBag(_selectedBagSlot.Value);
    }

    public void ValidateTransaction()
    {
        SoundEffectsManager.Current().Play("panneau selection");

        if (!_hasMadeTransaction)
        {
            // Without pending changes, the button only moves the menu to page 0.
            swipingMenu.MoveTo(0);
        }
        else
        {
            // Negative when the pending changes cost money, positive when sales earned more.
            var moneyDelta = _money - PlayerInfo.PlayerData.CurrentMoney;

            Action warningToolYesAction = new Action(() =>
            {
                PlayerInfo.PlayerData.CurrentMoney = _money;
                PlayerInfo.PlayerData.MyBag = _tempBag;
                PlayerInfo.PlayerData.BagSize = bagManager.MyBagSize.Value;
                // If the equipped item is no longer in the committed bag, the equipment is cleared
                // through bagManager.
                if (PlayerInfo.PlayerData.SelectedItem != null)
                {
                    if (!PlayerInfo.PlayerData.MyBag.Any(i => i.Id == PlayerInfo.PlayerData.SelectedItem.Id))
                    {
                        PlayerInfo.PlayerData.SelectedItem = null;
                        bagManager.SelectItem(int.MaxValue);
                        bagManager.EquipSelected();
                    }
                }

                SyncManager.Current().SyncCurrentData(true);
                Initialize();
            });

            Action warningToolNoAction = new Action(() =>
            {
                Initialize();
            });

            // Zero or negative shows in red with its own sign, e.g. 100 saved and 70 pending give
            // -30. A positive delta gets a plus in green, e.g. +7.
            if (moneyDelta <= 0)
            {
                warningTool.Display(Translator.Get("[TransactionCost]", "red", moneyDelta), warningToolYesAction, direRien: warningToolNoAction);
            }
            else
            {
                warningTool.Display(Translator.Get("[TransactionCost]", "green", $"+{moneyDelta}"), warningToolYesAction, direRien: warningToolNoAction);
            }
        }
    }

    public void EquipSelected()
    {
        SoundEffectsManager.Current().Play("panneau selection");

        // Equipping is refused while pending changes exist.
        if (_hasMadeTransaction)
        {
            alertTool.Display(Translator.Get("[YouMustEndTransaction]"));
        }
        else if (_selectedBagSlot.HasValue)
        {
            bagManager.EquipSelected();
            // Reselects the slot to refresh the view after equipping.
            SelectFromBag(_selectedBagSlot.Value);
        }
    }

    public void DisplayAlert()
    {
        alertTool.Display(Translator.Get("[YouMustEndTransaction]"));
    }

    private void UpdateFullDescriptionText()
    {
        if (_selectedItem == null)
        {
            fullDescriptionText.text = string.Empty;
            return;
        }

        // Name, a blank line, the translated label, a line break, then the description.
        fullDescriptionText.text = $"{_selectedItem.Name}" +
            $"{"\r\n\r\n"}" +
            $"{Translator.Get("[Use:]")}" +
            $"{"\r\n"}" +
            $"{_selectedItem.Description}";
    }
}
