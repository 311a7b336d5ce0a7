/*
 * Heals this hero's own player over time, shown by one yellow effect at the dragon. Above 75, each
 * tick also adds 5 power. Above 100, heals stack instead of replacing one another.
 */
using System.Linq;
using UnityEngine;

public class ConKhiYellow : ConKhi
{
	protected override Color? AttackColor => CustomColorUtility.Parse("FFFF00FF");

	protected override Color? HeroColor => CustomColorUtility.Parse("FFFF00FF");

	protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
	{
		StartCoroutine(AnimateSpecial(delegate
		{
			// The heal goes to this hero's player, not to the targeted hero's player.
			Player player = GetComponentInParent<Player>();
			Transform dragon = player.transform.Find("Dragon");
			if (!IsAbove100())
			{
				// At or below 100, earlier heals are cleared, so a recast resets the heal instead
				// of adding to it.
				player.procs.RemoveAll((Proc<Player> p) => p.Name == "ConKhiYellowHeal", player);
			}
			GameObject healEffect = player.transform.Find("ConKhiYellowHeal")?.gameObject;
			if (healEffect == null)
			{
				healEffect = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/DragonHoT", dragon.position, Quaternion.identity);
				healEffect.name = "ConKhiYellowHeal";
				healEffect.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
				healEffect.transform.parent = player.transform;
				healEffect.transform.localRotation = dragon.localRotation;
			}
			// For example, SpecialPoints 40 and Power 1.5 give 6 per tick.
			float amount = Mathf.Ceil(0.1f * SpecialPoints * Power);
			Proc<Player> heal = new Proc<Player>
			{
				CallBack = delegate(Player p)
				{
					p.Heal(amount, false);
					if (IsAbove75())
					{
						p.AddPower(5f);
					}
				},
				Removed = delegate(Player p)
				{
					// Stacked heals share the effect, so it is kept while any heal still has time
					// left.
					if (!p.procs.Any((Proc<Player> x) => x.Name == "ConKhiYellowHeal" && x.Duration > 0))
					{
						GameObject effect = p.transform.Find("ConKhiYellowHeal")?.gameObject;
						if (effect != null)
						{
							effect.transform.parent = null; // a new special looks for it before it is gone
							effect.DestroySelf();
						}
					}
				},
				Name = "ConKhiYellowHeal",
				Duration = 3 + GetAdditionalDuration()
			};
			player.procs.Add(heal);
			StartCoroutine(EndsAttack());
		}));
	}
}
