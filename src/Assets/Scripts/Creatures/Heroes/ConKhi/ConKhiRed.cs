/*
 * Puts a damage-over-time poison on the targeted hero's player, shown by one shared red effect at
 * the dragon. Above 75, each tick also drains 5 power. Above 100, earlier poisons are kept, so
 * several can tick at the same time.
 */
using System.Linq;
using UnityEngine;

public class ConKhiRed : ConKhi
{
	protected override Color? AttackColor => CustomColorUtility.Parse("FF0000FF");

	protected override Color? HeroColor => CustomColorUtility.Parse("FF0000FF");

	protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
	{
		StartCoroutine(AnimateSpecial(delegate
		{
			Player enemyPlayer = hero.GetComponentInParent<Player>();
			Transform dragon = enemyPlayer.transform.Find("Dragon");
			// At or below 100, any earlier red poison is cleared first, so only one stays active.
			if (!IsAbove100())
			{
				enemyPlayer.procs.RemoveAll((Proc<Player> p) => p.Name == "ConKhiRedPoison", enemyPlayer);
			}
			// An existing effect is reused, so stacked poisons share a single visual.
			GameObject poisonEffect = enemyPlayer.transform.Find("ConKhiRedPoison")?.gameObject;
			if (poisonEffect == null)
			{
				poisonEffect = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/DragonHoT", dragon.position, Quaternion.identity);
				poisonEffect.name = "ConKhiRedPoison";
				poisonEffect.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
				poisonEffect.transform.parent = enemyPlayer.transform;
				poisonEffect.transform.localRotation = dragon.localRotation;
			}
			float amount = Mathf.Ceil(0.1f * SpecialPoints * Power);
			Proc<Player> poison = new Proc<Player>
			{
				CallBack = delegate(Player p)
				{
					p.Damage(amount);
					// The threshold is checked on each tick, not when the poison is cast.
					if (IsAbove75())
					{
						p.AddPower(-5f);
					}
				},
				Removed = delegate(Player p)
				{
					// The shared effect is destroyed only once no red poison with time left
					// remains.
					if (!p.procs.Any((Proc<Player> x) => x.Name == "ConKhiRedPoison" && x.Duration > 0))
					{
						GameObject effect = p.transform.Find("ConKhiRedPoison")?.gameObject;
						if (effect != null)
						{
							effect.transform.parent = null; // a new special looks for it before it is gone
							effect.DestroySelf();
						}
					}
				},
				Name = "ConKhiRedPoison",
				Duration = 3 + GetAdditionalDuration()
			};
			enemyPlayer.procs.Add(poison);
			StartCoroutine(EndsAttack());
		}));
	}
}
