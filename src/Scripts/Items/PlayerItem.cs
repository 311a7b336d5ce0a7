/*
 * Base for usable items on a Player GameObject. Start makes the parent of the item image clickable
 * and routes clicks to Player.UseItem. TryTriggerEffect runs the subclass effect only when the
 * player is Ready, holds an item and has actions left, keeping the player Busy meanwhile, and
 * consumes the item when the effect returns true.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class PlayerItem : MonoBehaviour
{
    public GameObject Image;
    private Button _button;
    private Player _player;

    protected abstract bool TriggerEffect();

    #region Properties
    protected Player Player
    {
        // Lazily caches the Player component from this same GameObject.
        get { return _player = _player ?? GetComponent<Player>(); }
    }
    #endregion Properties

    #region Methods
    private void Start()
    {
        _button = Image.transform.parent.gameObject.AddComponent<Button>();
        _button.onClick.AddListener(() => {
            Player.UseItem();
        });
    }

    public void TryTriggerEffect()
    {
        if (Player.actionsLeft > 0 && Player.HasItem && Player.state == Player.STATE.Ready)
        {
            Player.state = Player.STATE.Busy;
            if (TriggerEffect())
                ConsumeItem();
            Player.state = Player.STATE.Ready;
        }
    }

    protected void ConsumeItem()
    {
        Destroy(Image);
        Destroy(_button);
        Player.HasItem = false;

        // Only Player1 in arcade or network mode updates the saved bag. One entry with the
        // selected id is removed, the selection is cleared once no entry with that id remains, and
        // the data is synced.
        if (name == "Player1" && (ArcadeLevelManager.isArcadeMode || AIManager.IsNetwork))
        {
            var id = PlayerInfo.PlayerData.SelectedItem.Id;
            var bagItem = PlayerInfo.PlayerData.MyBag.FirstOrDefault(i => i.Id == id);
            PlayerInfo.PlayerData.MyBag.Remove(bagItem);

            //S'il reste encore up de cete boost on laisse le selected comme il est sinon on le vires
            if (!PlayerInfo.PlayerData.MyBag.Any(i => i.Id == id))
                PlayerInfo.PlayerData.SelectedItem = null;

            SyncManager.Current().SyncCurrentData();
        }
    }
    #endregion Methods
}
