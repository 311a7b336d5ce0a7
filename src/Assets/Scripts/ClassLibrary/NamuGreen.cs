/*
 * Blocks a random set of the target player's cristals and marks each one with an inactive effect
 * object. At level 75 and above it also downgrades them. An alert is then shown and the special
 * animation played. The cristal changes happen before the animation starts, and only EndsAttack
 * waits for it.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;

public class NamuGreen : Namu
{
    protected override Color? AttackColor => CustomColorUtility.Parse("00FF00FF");
    protected override Color? HeroColor => CustomColorUtility.Parse("00FF00FF");
    

    protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
    {
        int cristalCount = 0;
        var cristals = new List<Cristal>();
        // Null slots are skipped, so the shuffle and the count cover only cristals that exist.
        foreach (Cristal cristal in hero.GetComponentInParent<Player>().GetComponentInChildren<CristalManager>().cristals)
        {
            if (cristal != null)
            {
                cristals.Add(cristal);
            }
        }
        cristals = cristals.OrderBy(c => GameManager.Random.Next()).ToList();
        // Two or more points give 6, otherwise 4, times GetMultiplier: 6 * 1.5 = 9. Take returns
        // all of them if fewer exist.
        cristalCount = Mathf.CeilToInt((SpecialPoints > 1 ? 6 : 4) * GetMultiplier());
        foreach (var cristal in cristals.Take(cristalCount))
        {
            cristal.isBlocked = 2;
            if (IsAbove75())
            {
                cristal.isDowngraded = true;
            }
            GameObject effect = PrefabManager.Instantiate("Prefabs/Heroes/TtalgiNamuCristalSpecial", cristal.transform.position, Quaternion.identity);
            // Copies the cristal's sorting layer so the effect draws in the same layer.
            effect.GetComponentInChildren<SpriteRenderer>().sortingLayerID = cristal.GetComponentInChildren<SpriteRenderer>().sortingLayerID;
            effect.name = "NamuGreenSpecial";
            effect.transform.parent = cristal.transform;
            effect.transform.localPosition = 0.1f * Vector3.back;
            effect.SetActive(false);
        }
        // The alert text key depends on whether this hero's _player object is named Player1.
        if (_player.name == "Player1")
        {
            GreenEffectAlert.Current().SetText(Translator.Get("[NamuGreenEffect]"));
        }
        else
        {
            GreenEffectAlert.Current().SetText(Translator.Get("[NamuGreenEffectMe]"));
        }
        StartCoroutine(AnimateSpecial(() =>
        {
            StartCoroutine(EndsAttack());
        }));
    }
}
