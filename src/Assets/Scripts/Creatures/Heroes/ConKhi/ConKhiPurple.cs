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
			if (!IsAbove100())
			{
				Proc<Hero> proc = hero.heroProcs.SingleOrDefault((Proc<Hero> p) => p.Name == "ConKhiPurplePoison");
				if (proc != null)
				{
					proc.Removed = delegate(Hero h)
					{
						GameObject gameObject2 = h.transform.Find("ConKhiPurplePoison")?.gameObject;
						if (gameObject2 != null)
						{
							gameObject2.DestroySelf();
						}
					};
				}
			}
			hero.heroProcs.RemoveAll((Proc<Hero> p) => p.Name == "ConKhiPurplePoison", hero);
			GameObject gameObject = PrefabManager.Instantiate<GameObject>("Prefabs/Heroes/ConKhiPoison", hero.transform.position, Quaternion.identity);
			gameObject.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
			gameObject.transform.parent = hero.transform;
			gameObject.name = "ConKhiPurplePoison";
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
				GameObject gameObject2 = h.transform.Find("ConKhiPurplePoison")?.gameObject;
				if (gameObject2 != null)
				{
					gameObject2.DestroySelf();
				}
			};
			hero.heroProcs.Add(poison);
			if (hero.Health <= 0f)
			{
				hero.heroProcs.RemoveAll((Proc<Hero> p) => p.Name == "ConKhiPurplePoison", hero);
			}
			StartCoroutine(EndsAttack());
		}));
	}

	private void DoConKhiPurplePoisonExplosion(Hero hero, float damage, int duration)
	{
		GameObject obj = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/Explosion5");
		obj.transform.position = hero.transform.position;
		obj.transform.localScale = 1.5f * Vector3.one;
		Object.Destroy(obj, 0.533f);
		float damageValue = Mathf.Ceil(0.3f * damage * (float)duration);
		Hero[] heroes = hero.GetComponentInParent<HeroManager>().Heroes;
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
