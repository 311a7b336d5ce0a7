/*
 * Shows one randomly chosen hint when the Text component starts. The 25 bracketed keys are
 * shuffled, and the first one after shuffling is resolved through Translator.Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.UI
{
    public class HintsManager : Text
    {
        private List<string> _hints;

        protected override void Start()
        {
            // OrderBy with a random key for each element shuffles the keys, so each Start can show
            // a different hint.
            _hints = new string[]{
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
            text = Translator.Get(_hints.First());
        }
    }
}
