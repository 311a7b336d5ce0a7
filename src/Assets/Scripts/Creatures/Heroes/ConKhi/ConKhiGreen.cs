/*
 * Picks three random crystals of the targeted hero's player, or four above the 100 threshold,
 * after the special animation plays. Each one gets green damage and a duration, is downgraded
 * above 75, and gets a trap object if it has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConKhiGreen : ConKhi
{
	protected override Color? AttackColor => CustomColorUtility.Parse("00FF00FF");

	protected override Color? HeroColor => CustomColorUtility.Parse("00FF00FF");

	protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
	{
		// Player1 sees the plain message and anyone else sees the "Me" variant, so the text
		// depends on which side owns this hero.
		if (_player.name == "Player1")
		{
			GreenEffectAlert.Current().SetText(Translator.Get("[ConKhiGreenEffect]"));
		}
		else
		{
			GreenEffectAlert.Current().SetText(Translator.Get("[ConKhiGreenEffectMe]"));
		}
		StartCoroutine(AnimateSpecial(delegate
		{
			Player enemyPlayer = hero.GetComponentInParent<Player>();
			List<Cristal> candidates = new List<Cristal>();
			Cristal[,] cristals = enemyPlayer.GetComponentInChildren<CristalManager>().cristals;
			int rows = cristals.GetLength(0);
			int columns = cristals.GetLength(1);
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < columns; j++)
				{
                    Cristal cristal = cristals[i, j];
					if (cristal != null)
					{
						candidates.Add(cristal);
					}
				}
			}
            // Sorting by a fresh random key shuffles the list, so the picks change between casts
            // and grid positions carry no weight.
            candidates = candidates.OrderBy((Cristal c) => GameManager.Random.Next()).ToList();
			// With fewer crystals than requested, Take returns all of them, and an empty grid
			// yields no targets.
			foreach (Cristal cristal in candidates.Take(3 + (IsAbove100() ? 1 : 0)))
			{
				// The damage adds to any existing value, so repeated casts stack, while the
				// duration is overwritten; for example SpecialPoints 50 and Power 1 add 5.
				cristal.conKhiGreenDamage += 0.1f * SpecialPoints * Power;
				cristal.conKhiGreenDuration = 2 + GetAdditionalDuration();
				if (IsAbove75())
				{
					cristal.isDowngraded = true;
				}
				// The trap's name is the check, so each crystal keeps only one trap however often
				// it is hit.
				if (cristal.transform.Find("ConKhiGreenTrap") == null)
				{
					GameObject trap = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/ConKhiTrap", cristal.transform.position, Quaternion.identity);
					trap.name = "ConKhiGreenTrap";
					trap.transform.parent = cristal.transform;
					trap.transform.localPosition = Vector3.zero;
				}
			}
			StartCoroutine(EndsAttack());
		}));
	}
}
