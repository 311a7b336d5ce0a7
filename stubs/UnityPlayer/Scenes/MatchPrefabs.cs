// Stand-in for the Unity prefabs the match loads (not Unity's files): the cristals of each skin and colour,
// the energy they free, the five hero models, the damage and heal texts, the XP displays, the quest
// elements, and the effects the specials spawn that the code reads a component from.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static readonly string[] HeroNames = { "Borac", "Kahina", "Mistri", "Con Khi", "Ttalgi Namu" };

        private static void RegisterMatchPrefabs()
        {
            foreach (var skin in new[] { "Gems", "Eggs" })
            {
                foreach (var type in Enum.GetValues<GameManager.TYPE>().Where(t => t != GameManager.TYPE.None))
                {
                    EngineHost.RegisterPrefab($"Prefabs/GameCristals/{skin}/{type}Cristal", () =>
                    {
                        var cristal = Build.Go(type + "Cristal", null, typeof(Cristal), typeof(BoxCollider2D));
                        cristal.GetComponent<Cristal>().Type = type;
                        Build.Go("Sprite", Build.Go("Move", cristal.transform, typeof(Animator), typeof(CristalClip)).transform, typeof(Animator), typeof(SpriteRenderer));
                        return cristal;
                    });
                }
            }
            Prefab("GameCristals/CristalEnergy", g => g.GetComponent<GravityManager>().attractionMagnitude = 60,
                typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(GravityManager));
            foreach (var name in HeroNames)
            {
                EngineHost.RegisterPrefab("Prefabs/Heroes/" + name, () => HeroBody(name, null));
                EngineHost.RegisterPrefab("Prefabs/HeroesXP/" + name, () => XPDisplay(name));
            }
            foreach (var name in new[] { "DamageText", "HealText" })
            {
                Prefab("Heroes/" + name, g => g.GetComponent<MoveManager>().Speed = 0.05f, typeof(TextMesh), typeof(MoveManager));
            }
            foreach (var name in new[] { "Borac rebound", "MistriDroneAttack" })
            {
                Prefab("Heroes/" + name, g => g.GetComponent<MoveManager>().Speed = 0.2f, typeof(SpriteRenderer), typeof(MoveManager));
            }
            Prefab("Heroes/NewMistriDrone", g => g.GetComponent<DroneMoveManager>().Speed = 0.5f,
                typeof(SpriteRenderer), typeof(TextMesh), typeof(MistriDrone), typeof(DroneMoveManager));
            Prefab("Heroes/KahinaEffect", null, typeof(SpriteRenderer), typeof(Animator));
            Prefab("Effects/CristalFlames", null, typeof(Animator));
            foreach (var name in new[] { "Heroes/ConKhiPoison", "Heroes/TtalgiNamuCristalSpecial", "Effects/DragonHoT" })
            {
                Prefab(name, null, typeof(SpriteRenderer));
            }
            EngineHost.RegisterPrefab("Prefabs/Heroes/Borac Attack", () =>
            {
                var attack = Build.Go("Borac Attack");
                Build.Go("Energy", attack.transform, typeof(SpriteRenderer));
                return attack;
            });
        }

        // A prefab at "Prefabs/" + path: one object with these components and field values
        private static void Prefab(string path, Action<GameObject> set, params Type[] components)
        {
            EngineHost.RegisterPrefab("Prefabs/" + path, () =>
            {
                var prefab = Build.Go(path.Substring(path.LastIndexOf('/') + 1), null, components);
                set?.Invoke(prefab);
                return prefab;
            });
        }

        // A hero model (the Hero class is added by HeroManager, or given for the scene's placeholders):
        // its life bar, power, ghost, effects and the attack's explosions, all active (Hero.Start walks them
        // with GetComponentInChildren, which sees active objects only)
        private static GameObject HeroBody(string name, Transform parent, Type hero = null)
        {
            var body = Build.Go(name, parent, typeof(Animator), typeof(MoveManager), typeof(BoxCollider2D));
            body.GetComponent<MoveManager>().Speed = 0.1f;
            body.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
            var life = Build.Go("Life", body.transform, typeof(BarManager));
            Build.Go("Fill", life.transform, typeof(SpriteRenderer));
            life.GetComponent<BarManager>().textMeshes = new[] { Build.Go("Value", life.transform, typeof(TextMesh)).GetComponent<TextMesh>() };
            Build.Go("Text", Build.Go("Power", body.transform).transform, typeof(TextMesh));
            Build.Go("ghost", Build.Go("Character", body.transform, typeof(Animator)).transform, typeof(SpriteRenderer));
            Build.Go("HeroMaxEffect", body.transform, typeof(SpriteRenderer));
            Build.Go("HeroHealEffect", body.transform, typeof(SpriteRenderer));
            var explosions = Build.Go("Explosions", Build.Go("Parent", Build.Go("Attack", body.transform, typeof(Animator)).transform).transform);
            foreach (var i in Enumerable.Range(1, 5))
            {
                Build.Go("Explosion" + i, explosions.transform, typeof(SpriteRenderer));
            }
            if (hero != null)
            {
                body.AddComponent(hero);
            }
            return body;
        }

        private static GameObject XPDisplay(string name)
        {
            var xp = Build.Ui(name, null, typeof(AudioSource), typeof(XPDisplayer)).GetComponent<XPDisplayer>();
            xp.audioSource = xp.GetComponent<AudioSource>();
            xp._portrait = Build.Ui("Portrait", xp.transform).transform;
            Build.Ui("Cadre", xp._portrait, typeof(Image));
            var hero = Build.Ui("Hero", xp._portrait, typeof(Image));
            Build.Ui("gris", Build.Ui("perso", hero.transform).transform, typeof(Image));
            xp._levelLabel = Build.Text("Level Label", xp.transform);
            xp._levelNumber = Build.Text("Level", xp.transform);
            xp._xpBar = Build.Ui("XP Bar", xp.transform, typeof(Image)).GetComponent<Image>();
            xp._xpLabel = Build.Text("XP", xp.transform);
            xp._levelUp = Build.Inactive(Build.Ui("Level Up", xp.transform));
            return xp.gameObject;
        }
    }

    // Stands in for the cristal's movement clips: the last pose of "Gauche", "Droite", "Haut", "Bas" (one cell)
    // and "Chute" ("DureeChute" cells down), which Cristal.ResetCristal copies onto the cristal before Rebind
    // puts this child back.
    public class CristalClip : MonoBehaviour
    {
        private int _read;
        private float _cells;

        /// <summary>
        /// A real Animator would move this child over the length of each clip. Here the child jumps
        /// straight to the clip's last pose on the first Update after the call is recorded. Each
        /// recorded call is handled once, because _read carries over between frames.
        /// </summary>
        private void Update()
        {
            var calls = EngineHost.AnimatorCalls(GetComponent<Animator>());
            for (; _read < calls.Count; _read++)
            {
                var call = calls[_read].Split(' ');
                switch (call.Last())
                {
                    case "Gauche": transform.localPosition = new Vector3(-1.2f, 0); break;
                    case "Droite": transform.localPosition = new Vector3(1.2f, 0); break;
                    case "Haut": transform.localPosition = new Vector3(0, 1.2f); break;
                    case "Bas": transform.localPosition = new Vector3(0, -1.2f); break;
                    case "Chute": transform.localPosition = new Vector3(0, -1.2f * _cells); break;
                    case "Rebind": transform.localPosition = Vector3.zero; break;
                    default: _cells = float.Parse(call.Last()); break;
                }
            }
        }
    }
}
