/*
 * Drives the dragon customisation sheet, where the player picks a color or a power, previews it
 * and buys it with money. Selection is kept in two fields, and the select methods set one and null
 * the other. ShowUnlockAlert picks a price from whichever is selected and opens a confirmation, or
 * a not-enough-money prompt, through WarningTool. ConfirmUnlock then activates the selection,
 * takes the money, hides its lock icon and reports the new active count as an achievement.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DragonSheet : MonoBehaviour
{
    public Transform dragon;
    public WarningTool attention;
    public MoneyManager moneyManager;
    public Button unlockButton;
    public Text description;
    /// <summary>
    /// Fixed prices: every color costs 1000 and every power costs 500.
    /// </summary>
    private double _colorCost = 1000d;
    private double _powerCost = 500d;
    private DragonColorData _selectedColor;
    private DragonPowerData _selectedPower;

    void OnEnable()
    {
        // A color chosen in an earlier visit is kept. After a power was chosen, _selectedColor is
        // null and falls back to the player's selected dragon color.
        _selectedColor = _selectedColor ?? PlayerInfo.PlayerData.SelectedDragonColor;
        _selectedPower = null;
        this.SetColor();
        unlockButton.interactable = !_selectedColor.IsActive;
    }

    public void SelectPower(int id)
    {
        SoundEffectsManager.Current().Play("talents selection");
        _selectedColor = null;
        _selectedPower = PlayerInfo.PlayerData.AllDragonsPower[id - 1];
        description.text = _selectedPower.PowerDescription;
        unlockButton.interactable = !_selectedPower.IsActive;
    }

    public void SelectColor(int id)
    {
        SoundEffectsManager.Current().Play("talents selection");
        _selectedPower = null;
        _selectedColor = PlayerInfo.PlayerData.AllDragonsColor[id - 1];

        this.SetColor();
        unlockButton.interactable = !_selectedColor.IsActive;
    }

    public void ShowUnlockAlert()
    {
        string text;
        // The price depends only on whether a power is selected. With 700 money, a power (500) is
        // affordable, but a color (1000) is not.
        var cost = _selectedPower == null ? _colorCost : _powerCost;
        var hasEnough = false;
        System.Action action = null;
        if (PlayerInfo.PlayerData.CurrentMoney >= cost)
        {
            action = () => this.ConfirmUnlock();
            hasEnough = true;
            if (_selectedPower == null)
            {
                text = Translator.Get("[BuyDragonColorConf]", cost);
            }
            else
            {
                text = Translator.Get("[BuyDragonPowerConf]", cost);
            }
        }
        else
        {
            text = Translator.Get("[NotEnoughCrist]", cost);
            // When money is short, confirming moves the vertical menu to index 4 instead of
            // unlocking, and hasEnough is passed as false.
            action = () =>
            {
                FindObjectOfType<VerticalSwipingMenu>().MoveTo(4);
            };
        }

        attention.Display(text, action, hasEnough);
    }

    public void ConfirmUnlock()
    {
        unlockButton.interactable = false;
        // A color branch runs when a color is selected; otherwise _selectedPower is used.
        if (_selectedColor != null)
        {
            _selectedColor.IsActive = true;
            moneyManager.Add(-_colorCost);
            // The true argument includes inactive children, and the lock is matched on the data
            // Id, so the lock ids must match the 1-based ids used for indexing.
            GetComponentsInChildren<DragonColorLock>(true).SingleOrDefault(x => x.id == _selectedColor.Id).ToggleLock(true);

            // The count is taken after IsActive was set, so it includes this unlock.
            SyncManager.Current().DisplayAchievement("DragonColor", PlayerInfo.PlayerData.AllDragonsColor.Count(c => c.IsActive));
        }
        else
        {
            _selectedPower.IsActive = true;
            moneyManager.Add(-_powerCost);
            GetComponentsInChildren<DragonPowerLock>(true).SingleOrDefault(x => x.id == _selectedPower.Id).ToggleLock(true);
            SyncManager.Current().DisplayAchievement("DragonPower", PlayerInfo.PlayerData.AllDragonsPower.Count(c => c.IsActive));
        }
    }

    private void SetColor()
    {
        // Needs a non-null _selectedColor, so it is called only after a color has been chosen.
        description.text = _selectedColor.Description;
        var meshColorParents = dragon.GetComponentsInChildren<MeshColorParent>();
        if (meshColorParents != null)
        {
            // Colors are matched by index: the i-th MeshColorParent gets the i-th HTML color
            // string. A string that fails to parse leaves that part's color unchanged.
            for (int i = 0; i < meshColorParents.Length; i++)
            {
                Color color;
                if (ColorUtility.TryParseHtmlString(_selectedColor.Colors[i], out color))
                {
                    meshColorParents[i].color = color;
                }
            }
        }
    }
}
