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
			Player componentInParent = hero.GetComponentInParent<Player>();
			Transform transform = componentInParent.transform.Find("Dragon");
			if (!IsAbove100())
			{
				componentInParent.procs.RemoveAll((Proc<Player> p) => p.Name == "ConKhiRedPoison", componentInParent);
			}
			GameObject obj = componentInParent.transform.Find("ConKhiRedPoison")?.gameObject;
			GameObject original = obj;
			if (original == null)
			{
				original = PrefabManager.Instantiate<GameObject>("Prefabs/Effects/DragonHoT", transform.position, Quaternion.identity);
				original.name = "ConKhiRedPoison";
				original.GetComponentInChildren<SpriteRenderer>().color = AttackColor.Value;
				original.transform.parent = componentInParent.transform;
				original.transform.localRotation = transform.localRotation;
			}
			float amount = Mathf.Ceil(0.1f * SpecialPoints * Power);
			Proc<Player> poison = new Proc<Player>
			{
				CallBack = delegate(Player p)
				{
					p.Damage(amount);
					if (IsAbove75())
					{
						p.AddPower(-5f);
					}
				},
				Removed = delegate(Player p)
				{
					if (!p.procs.Any((Proc<Player> x) => x.Name == "ConKhiRedPoison" && x.Duration > 0))
					{
						GameObject gameObject2 = p.transform.Find("ConKhiRedPoison")?.gameObject;
						if (gameObject2 != null)
						{
							gameObject2.transform.parent = null; // a new special looks for it before it is gone
							gameObject2.DestroySelf();
						}
					}
				},
				Name = "ConKhiRedPoison",
				Duration = 3 + GetAdditionalDuration()
			};
			componentInParent.procs.Add(poison);
			StartCoroutine(EndsAttack());
		}));
	}
}
