// Stand-in for the Unity scene "MenuPrincipal" (the home screen), built in code (not Unity's file).
// "Static Canvas/Menu" is the VerticalSwipingMenu of the five home pages (page 4 is the shop); the team
// page holds a HorizontalSwipingMenu of four sub-pages (0 team, 1 heroes, 2 dragon, 3 items).
using System.Linq;
using UnityEngine;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void MenuPrincipal()
        {
            var dynamicCanvas = Build.Common();
            var canvas = GameObject.Find("Static Canvas").transform;
            var menu = Build.Ui("Menu", canvas);
            var pages = new[] { "0 Play", "1 Team", "2 Ranking", "3 Quests", "4 Shop" }.Select(n => MenuPage(menu.transform, n)).ToArray();
            menu.AddComponent<VerticalSwipingMenu>().menus = pages;
            var team = Build.Ui("Team", pages[1]);
            var teamPages = new[] { "0 Team", "1 Heroes", "2 Dragon", "3 Items" }.Select(n => MenuPage(team.transform, n)).ToArray();
            team.AddComponent<HorizontalSwipingMenu>().menus = teamPages;

            HomeScreen(canvas, dynamicCanvas, pages, teamPages);
            ShopScreen(canvas, dynamicCanvas, pages, teamPages);
        }

        private static RectTransform MenuPage(Transform parent, string name) =>
            (RectTransform)Build.Ui(name, parent, typeof(Animator)).transform;
    }
}
