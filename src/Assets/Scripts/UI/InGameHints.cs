/*
 * Keeps a shuffled list of hint keys and shows them one at a time in a child Text named Hint,
 * toggling a child named Background to show or hide the panel. Start builds the list, finds both
 * children and hides the panel. Callers then reach the instance through Current and call ShowNext
 * and Hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class InGameHints : MonoBehaviour
{
    private List<string> _hints;
    private Text _text;
    private GameObject _background;
    private int _index;

    public static InGameHints Current()
    {
        return FindObjectOfType<InGameHints>();
    }

    private void Start()
    {
        _hints = new string[]
        {
            "[ModerationHint]",
            "[ArcadeHint]",
            "[BoracHint]",
            "[KahinaHint]",
            "[ConKhiHint]",
            "[NamuHint]",
            "[MistriHint]",
            "[LeonardHint]",
            "[MistriBlueHint]",
            "[ConKhiBlueHint]",
            "[NamuPurpleHint]",
            "[BagHint]",
            "[ChestHint]",
            "[TalentsHint]",
            "[HeroUnlockHint]",
            "[QuestsHint]",
            "[DragonColorHint]",
            "[DragonPowerHint]",
            "[SniperHint]",
            "[MaxXPHint]",
            "[XPHint]",
            "[TrainingHint]",
            "[OptionsHint]",
            "[HintsHint]",
            "[LoadingHint]"
        }.OrderBy(x => UnityEngine.Random.value).ToList();
        _text = transform.FindChildRecursively("Hint").GetComponent<Text>();
        _background = transform.FindChildRecursively("Background").gameObject;
        _background.SetActive(false);
    }

    public void ShowNext()
    {
        // Steps through the list and wraps around. Because _index starts at 0, the first call
        // shows entry 1, and after entry 24 the next call goes back to 0.
        if (_index >= _hints.Count - 1)
            _index = 0;
        else
            _index++;
        _text.text = Translator.Get(_hints[_index]);
        _background.SetActive(true);
    }

    public void Hide()
    {
        _background.SetActive(false);
    }
}
