/*
 * Doubles the power of a random selection of the owning player's crystals and attaches an effect
 * to each one. The number of crystals chosen is floor(2 * SpecialPoints * GetHealthMultiplier()).
 * Past the 75 and 100 thresholds, the chosen crystals are also marked upgraded or given
 * kahinaGreenHealth. An alert then names whose crystals changed, and the attack ends once the
 * special animation's callback runs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class KahinaGreen : Kahina
{
    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        // Flattens the 2D crystal grid into a list and skips empty cells, so only existing
        // crystals can be picked.
        var cristals = new List<Cristal>(); var playerCristals = GetComponentInParent<Player>().GetComponentInChildren<CristalManager>().cristals; var rows = playerCristals.GetLength(0); var columns = playerCristals.GetLength(1); for (var row = 0; row < rows; row++) { for (var column = 0; column < columns; column++) { var cristal = playerCristals[row, column]; if (cristal != null) { cristals.Add(cristal); } } }
        // Sorting on a random key shuffles the list. For example, SpecialPoints 3 with a 1.5
        // multiplier gives floor(9) = 9 crystals. If fewer crystals exist, Take simply returns all
        // of them.
        cristals = cristals.OrderBy(c => GameManager.Random.Next()).ToList(); var cristalsToUpgrade = (int)(Math.Floor(2 * SpecialPoints * GetHealthMultiplier())); foreach (var cristal in cristals.Take(cristalsToUpgrade))
        {
            cristal.power *= 2;
            if (IsAbove75()) cristal.isUpgraded = true;
            if (IsAbove100()) cristal.kahinaGreenHealth = 0.05f;
            //Efekti instantiate et
            var effect = PrefabManager.Instantiate("Prefabs/Heroes/KahinaEffect");
            
            var effectAnimator = effect.transform.GetComponent<Animator>();
            var currentAnimatorState = effectAnimator.GetCurrentAnimatorStateInfo(0);
            // Restarts the effect's current state at a random normalized time, so that effects on
            // several crystals do not animate in step.
            effectAnimator.Play(currentAnimatorState.fullPathHash, -1, UnityEngine.Random.value);
            
            effect.name = "KahinaGreenSpecial";
            effect.GetComponent<SpriteRenderer>().sortingLayerID = cristal.GetComponentInChildren<SpriteRenderer>().sortingLayerID; // Layer ID'yi cristalın aynısı yap
            // Parenting to the crystal's first child makes the effect move with it, and the
            // position on the next line is relative to that child.
            effect.transform.parent = cristal.transform.GetChild(0);
            effect.transform.localPosition = new Vector3(0.11f, 0.72f, -0.1f);
        }
        // The player's object name decides which of the two alert texts is shown.
        if (_player.name == "Player1")
        {
            GreenEffectAlert.Current().SetText(Translator.Get("[KahinaGreenEffectMe]"));
        }
        else
        {
            GreenEffectAlert.Current().SetText(Translator.Get("[KahinaGreenEffect]"));
        }
        StartCoroutine(AnimateSpecial(() => //Animation
        {
            StartCoroutine(EndsAttack());
        }));
    }
    protected override float GetHealthMultiplier()
    {
        // The checks run in order. Level 50+ at 90% health or more gives 2, and level 25+ at 50%
        // or more gives 1.5. So a level 60 hero at 70% health gets 1.5, and anything else gets 1.
        if (Level >= 50 && Health >= 0.9f * MaxHealth) return 2;
        if (Level >= 25 && Health >= 0.5f * MaxHealth) return 1.5f;
        return 1;
    }
    protected override Color? AttackColor
    {
        get
        {
            return CustomColorUtility.Parse("00FF00FF");
        }
    }
    //Portrait
    protected override Color? HeroColor
    {
        get
        {
            return CustomColorUtility.Parse("00FF00FF");
        }
    }

}
