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
			Player componentInParent = hero.GetComponentInParent<Player>();
			List<Cristal> list = new List<Cristal>();
			Cristal[,] cristals = componentInParent.GetComponentInChildren<CristalManager>().cristals;
			int length = cristals.GetLength(0);
			int length2 = cristals.GetLength(1);
			for (int i = 0; i < length; i++)
			{
				for (int j = 0; j < length2; j++)
				{
                    Cristal cristal = cristals[i, j];
					if (cristal != null)
					{
						list.Add(cristal);
					}
				}
			}
            list = list.OrderBy((Cristal c) => GameManager.Random.Next()).ToList();
			foreach (Cristal item in list.Take(3 + (IsAbove100() ? 1 : 0)))
			{
				item.conKhiGreenDamage += 0.1f * SpecialPoints * Power;
				item.conKhiGreenDuration = 2 + GetAdditionalDuration();
				if (IsAbove75())
				{
					item.isDowngraded = true;
				}
				if (item.transform.Find("ConKhiGreenTrap") == null)
				{
					GameObject gameObject = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/ConKhiTrap", item.transform.position, Quaternion.identity);
					gameObject.name = "ConKhiGreenTrap";
					gameObject.transform.parent = item.transform;
					gameObject.transform.localPosition = Vector3.zero;
				}
			}
			StartCoroutine(EndsAttack());
		}));
	}
}
