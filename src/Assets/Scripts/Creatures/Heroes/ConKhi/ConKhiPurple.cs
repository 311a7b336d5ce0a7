/*
 * Puts a per-turn damage poison, with a purple effect object, on the targeted hero. Each cast
 * replaces the earlier poison. Above 75, removing the poison makes it explode into the heroes next
 * to it.
 */
using System.Linq;
using UnityEngine;

public class ConKhiPurple : ConKhi
{
	protected override Color? AttackColor => CustomColorUtility.Parse("992BDEFF");

	protected override Color? HeroColor => CustomColorUtility.Parse("992BDEFF");

	protected override void ExecuteFirstSpecial(bool attackPlayer, Hero hero)
	{
		StartCoroutine(AnimateSpecial(delegate
		{
			// At or below 100, the earlier poison's Removed callback is replaced by one that only
			// destroys its effect, so replacing it cannot set off an explosion. Above 100 the old
			// callback stays in place.
			if (!IsAbove100())
			{
				Proc<Hero> proc = hero.heroProcs.SingleOrDefault((Proc<Hero> p) => p.Name == "ConKhiPurplePoison");
				if (proc != null)
				{
					proc.Removed = delegate(Hero h)
					{
						GameObject effect = h.transform.Find("ConKhiPurplePoison")?.gameObject;
						if (effect != null)
						{
							effect.DestroySelf();
						}
					};
				}
			}
			// This always clears the earlier poison, so only the one added below stays on the
			// hero.
			hero.heroProcs.RemoveAll((Proc<Hero> p) => p.Name == "ConKhiPurplePoison", hero);
			GameObject poisonEffect = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/ConKhiPoison", hero.transform.position, Quaternion.identity);
			poisonEffect.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
			poisonEffect.transform.parent = hero.transform;
			poisonEffect.name = "ConKhiPurplePoison";
			// For example, SpecialPoints 25 and Power 1 give 2.5, rounded up to 3 per tick.
			float amount = Mathf.Ceil(0.1f * SpecialPoints * Power);
			Proc<Hero> poison = new Proc<Hero>
			{
				CallBack = delegate(Hero h)
				{
					h.Damage(amount);
				},
				Name = "ConKhiPurplePoison",
				Debuff = amount,
				Duration = 3 + GetAdditionalDuration()
			};
			poison.Removed = delegate(Hero h)
			{
				if (IsAbove75())
				{
					DoConKhiPurplePoisonExplosion(h, poison.Debuff, poison.Duration);
				}
				GameObject effect = h.transform.Find("ConKhiPurplePoison")?.gameObject;
				if (effect != null)
				{
					effect.DestroySelf();
				}
			};
			hero.heroProcs.Add(poison);
			// If the hero is already dead, the new poison is removed at once, which still runs its
			// Removed callback logic.
			if (hero.Health <= 0f)
			{
				hero.heroProcs.RemoveAll((Proc<Hero> p) => p.Name == "ConKhiPurplePoison", hero);
			}
			StartCoroutine(EndsAttack());
		}));
	}

	/// <summary>
	/// Deals damage to the neighbours of index Line in the target's HeroManager, with a short-lived
	/// explosion sprite.
	/// </summary>
	private void DoConKhiPurplePoisonExplosion(Hero hero, float damage, int duration)
	{
		GameObject explosion = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/Explosion5");
		explosion.transform.position = hero.transform.position;
		explosion.transform.localScale = 1.5f * Vector3.one;
		Object.Destroy(explosion, 0.533f);
		// Damage is 30% of the debuff times the remaining duration, so 3 and 3 give 2.7, which
		// rounds up to 3.
		float damageValue = Mathf.Ceil(0.3f * damage * duration);
		Hero[] heroes = hero.GetComponentInParent<HeroManager>().Heroes;
		// The checks keep the neighbour indexes inside 0 to 3.
		if (Line > 0)
		{
			heroes[Line - 1].Damage(damageValue);
		}
		if (Line < 3)
		{
			heroes[Line + 1].Damage(damageValue);
		}
	}
}
