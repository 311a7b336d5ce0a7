// Stand-in for the Unity scene "HeroSelection" and its hero prefabs, built in code (not Unity's files).
// The scroller's heroes stand 3 apart on y = 2, the one at x = 0 being shown; the team's four slots stand
// on y = -3 at x = -4.5, -1.5, 1.5, 4.5. "ChooseHero" (HeroScroller.SelectCurrentHero) and the next/back
// buttons (ButtonHandler.LoadNextLevel/LoadPreviousLevel on "Static Canvas") are wired in the inspector.
using UnityEngine;
using UnityEngine.UI;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void HeroSelection()
        {
            Build.Common();
            var canvas = GameObject.Find("Static Canvas").transform;
            canvas.gameObject.AddComponent<ButtonHandler>();

            var info = Build.Ui("Hero Info", canvas).transform;
            foreach (var name in new[] { "Name", "Level", "Special1", "Health", "Power", "MaxPower" })
            {
                Build.Text(name, info);
            }
            Build.Text("Text", Build.Ui("ChooseHero", info).transform);

            var scroller = Build.Ui("Hero Scroller", canvas, typeof(ScrollRect)).AddComponent<HeroScroller>();
            scroller.transform.localPosition = new Vector3(0, 2);
            scroller.content = Build.Ui("Content", scroller.transform).transform;
            scroller.info = info;
            scroller.heroSpacing = 3;

            var team = Build.Ui("Team", canvas).AddComponent<TeamManager>();
            team.transform.localPosition = new Vector3(0, -3);
            team.heroScroller = scroller;
            team.placeHolders = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                team.placeHolders[i] = Build.Ui("Slot " + i, team.transform).transform;
                team.placeHolders[i].localPosition = new Vector3(3 * i - 4.5f, 0);
            }
            scroller.teamManager = team;
        }

        // "Selection/Scroller/{PrefabName}" (Image, "Light") and "Selection/Team/{PrefabName}" ("Frame/Light")
        // for the 25 heroes, each a 2 x 2 tap area
        private static void RegisterHeroSelectionPrefabs()
        {
            foreach (var hero in new[] { "Borac", "Kahina", "Mistri", "ConKhi", "Namu" })
            {
                foreach (var colour in new[] { "Purple", "Blue", "Yellow", "Red", "Green" })
                {
                    EngineHost.RegisterPrefab("Prefabs/Selection/Scroller/" + hero + colour, () => SelectionPlaceHolder(hero + colour, false));
                    EngineHost.RegisterPrefab("Prefabs/Selection/Team/" + hero + colour, () => SelectionPlaceHolder(hero + colour, true));
                }
            }
        }

        private static GameObject SelectionPlaceHolder(string name, bool framed)
        {
            var placeHolder = Build.Ui(name, null, typeof(BoxCollider2D));
            placeHolder.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
            if (!framed)
            {
                placeHolder.AddComponent<Image>();
            }
            Build.Inactive(Build.Ui("Light", framed ? Build.Ui("Frame", placeHolder.transform).transform : placeHolder.transform));
            return placeHolder;
        }
    }
}
