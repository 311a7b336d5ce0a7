/*
 * Animates an XP gain on a hero portrait. DisplayXPGain takes hero.Clone() and colours the frame,
 * portrait and bar. Update then adds the XP to that object in small steps each frame, refreshing
 * the level and bar. Each level gained pops a rising level-up effect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class XPDisplayer : MonoBehaviour
{
    public Transform _portrait;
    public Image _xpBar;
    public Text _xpLabel;
    public Text _levelLabel;
	public Text _levelNumber;
    public GameObject _levelUp;

    public AudioSource audioSource;

    private float _amount;
    /// <summary>
    /// _tempAmount is the XP still to add, and _deltaAmount the step added per frame.
    /// </summary>
    private float _tempAmount;
    private float _deltaAmount;


    private HeroData _hero;
    private GameObject _oldLevelup;

    private void Update()
    {
        if (_tempAmount > 0)
        {
            audioSource.enabled = true;
            int oldLevel = _hero.Level;

            // The last step is cut to what remains: for amount 250 the step is ceil(2.5) = 3,
            // giving 83 steps of 3 and a final step of 1.
            _deltaAmount = Mathf.Min(_deltaAmount, _tempAmount);
            _hero.AddXP(_deltaAmount);
            UpdateHero();
            _tempAmount -= _deltaAmount;

            // A level gain is detected by comparing the level before and after the step.
            if (_hero.Level > oldLevel)
            {
                // Only one popup exists at a time; a newer level-up replaces the old one.
                if (_oldLevelup != null)
                {
                    Destroy(_oldLevelup);
                }
                SoundEffectsManager.Current().Play("lvl up");
                _oldLevelup = Instantiate(_levelUp, transform);
                _oldLevelup.SetActive(true);
                AnchorMoveManager manager = _oldLevelup.AddComponent<AnchorMoveManager>();
                // The move manager's callback destroys the popup.
                manager.callback = () => Destroy(_oldLevelup);
                manager.SetDelta(0.4f * Vector2.up, 0.02f);
            }
        } else
        {
            audioSource.enabled = false;
        }
    }

    public void DisplayXPGain(HeroData hero, double amount)
    {
        _hero = hero.Clone();
        _amount = _tempAmount = (float)amount;
        // Each step is a hundredth of the amount rounded up, so any gain takes about 100 frames.
        _deltaAmount = Mathf.Ceil(_amount / 100);
        var heroColor = _hero.Color;
        var backgroundColor = _hero.Color;
        // The portrait background uses the hero colour at 30% opacity.
        backgroundColor.a = 0.3f;
        _portrait.Find("Cadre").GetComponent<Image>().color = GetFrameColor(hero.CristalPrefabName);
        _portrait.Find("Hero").Find("perso").Find("gris").GetComponent<Image>().color = heroColor;
        _portrait.Find("Hero").GetComponent<Image>().color = backgroundColor;
        _xpBar.color = _hero.Color;
        UpdateHero();
    }

    private void UpdateHero()
    {
        _levelLabel.text = Translator.Get("[Lv. ]");
        _levelNumber.text = _hero.Level.ToString();
        _xpLabel.text = string.Format(" {0} / {1} ", Math.Floor(_hero.OnGoingXP), _hero.NextLevelXP);
        _xpBar.fillAmount = _hero.OnGoingXP / _hero.NextLevelXP;
    }

    /// <summary>
    /// Each known crystal name maps to a fixed frame colour; any other name gives white.
    /// </summary>
    private Color GetFrameColor(string cristalPrefabName)
    {
        switch (cristalPrefabName)
        {
            case "PurpleCristal":
                return CustomColorUtility.Parse("8535DAFF");
            case "BlueCristal":
                return CustomColorUtility.Parse("2426ECFF");
            case "RedCristal":
                return CustomColorUtility.Parse("C52626FF");
            case "GreenCristal":
                return CustomColorUtility.Parse("6DC756FF");
            default:
                return Color.white;
        }
    }
}
