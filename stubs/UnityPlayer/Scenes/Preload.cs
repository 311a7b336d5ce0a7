// Stand-in for the Unity scene "Preload" (the first scene) and the loading panel prefab, built in code
// (not Unity's files).
using System.Linq;
using Assets.Resources.Scripts.UI;
using UnityEngine;
using UnityEngine.UI;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        // Static Canvas/Intro: the intro animation; Static Canvas/Menu: PreloadManager and its six pages
        // (0 loading, 1 name, 2 server unreachable, 3 name again, 4 offline, 5 ready)
        private static void Preload()
        {
            Build.KeptObjects();
            Build.Common(displayLoadingOnStart: true);
            var canvas = GameObject.Find("Static Canvas").transform;
            Build.Ui("Intro", canvas, typeof(Animator), typeof(IntroAnimationHandler));

            var menu = Build.Ui("Menu", canvas);
            var manager = menu.AddComponent<PreloadManager>();
            var pages = new[]
            {
                Page(menu, "0 Loading", "[INITIALIZATION]"),
                Page(menu, "1 Name", "[newplayer]"),
                Page(menu, "2 Unreachable", "[ServerUnreachableCheckConnection]"),
                Page(menu, "3 Name", "[EnterTag]"),
                Page(menu, "4 Offline", "[offlinealert]"),
                Page(menu, "5 Ready", "[newplayertutorial]"),
            };
            menu.AddComponent<HorizontalSwipingMenu>().menus = pages;
            Build.Ui("Name", pages[1], typeof(InputField));
            Build.Button("Next", pages[1], "[Next]", manager.MoveToLastStep);
            Build.Button("Retry", pages[2], "[wakingserver]", () => manager.ForceReconnect(false));
            Build.Ui("Name", pages[3], typeof(InputField));
            Build.Button("Next", pages[3], "[Next]", manager.MoveToLastStep);
            Build.Button("Play", pages[4], "[Play]", manager.CheckNameThenLoadHome);
            Build.Button("Reconnect", pages[4], null, () => manager.ForceReconnect(false));
            Build.Button("Play", pages[5], "[Play]", manager.CheckNameThenLoadHome);
            Build.Button("Tutorial", pages[5], null, () => Navigation.Current().InitializeTutorial());
            Build.Button("Update", pages[0], "[NewVersion]", manager.OpenMarket);
            Build.Text("Version", canvas).gameObject.AddComponent<VersionDisplayer>();
        }

        private static RectTransform Page(GameObject menu, string name, string text)
        {
            var page = MenuPage(menu.transform, name);
            Build.Text("Text", page, text);
            return page;
        }

        private static void RegisterPreloadPrefabs()
        {
            // child 0: the animated logo; 1-6: one picture each; then the hints
            EngineHost.RegisterPrefab("Prefabs/LoadingPanel", () =>
            {
                var panel = Build.Ui("LoadingPanel", null, typeof(Image));
                Build.Ui("Logo", panel.transform, typeof(Animator));
                foreach (var i in Enumerable.Range(1, 6))
                {
                    Build.Inactive(Build.Ui("Picture " + i, panel.transform, typeof(Image)));
                }
                Build.Text("Tricks Label", panel.transform, "[didyouknow]");
                Build.Ui("Tricks", panel.transform, typeof(HintsManager));
                return panel;
            });
        }
    }
}
