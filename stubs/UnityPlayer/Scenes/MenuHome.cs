// Stand-in for the Unity scene "MenuPrincipal": the modes, options, hero and dragon sheets (not Unity's file).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        // "0 Play/Play": the modes menu (0 Modes, 1 Solo, 2 Versus) with its MenuActionHandler "Description" and
        // "OK"; "2 Ranking": the arcade and PvP panels; the team sub-pages "0 Team" (MenuActionHandler, cristal
        // type), "1 Heroes" (HeroSheet), "2 Dragon" (DragonSheet); beside them Options, the money, the name,
        // the update notice, NetworkSync on its "Errors" and the sync buttons. Buttons whose state the scripts
        // set are wired as in the editor; a vertical swipe moves the home one page, a swipe right takes the
        // play menu back to its first page.
        private static void HomeScreen(Transform staticCanvas, Transform dynamicCanvas, RectTransform[] pages, RectTransform[] teamPages)
        {
            staticCanvas.gameObject.AddComponent<MainMenuInitializer>();
            staticCanvas.gameObject.AddComponent<AIManager>();
            var arcade = staticCanvas.gameObject.AddComponent<ArcadeLevelManager>();
            staticCanvas.gameObject.AddComponent<ButtonHandler>();
            var swipe = staticCanvas.gameObject.AddComponent<SwipeDetector>();
            var home = pages[0].parent.GetComponent<VerticalSwipingMenu>();
            swipe.onSwipeRight = new SwipeEvent();
            swipe.onSwipeLeft = new SwipeEvent();
            swipe.onSwipeTop = new SwipeEvent();
            swipe.onSwipeBottom = new SwipeEvent();
            swipe.onSwipeTop.AddListener(() => home.MoveTo(Mathf.Min(home.selectedIndex + 1, pages.Length - 1)));
            swipe.onSwipeBottom.AddListener(() => home.MoveTo(Mathf.Max(home.selectedIndex - 1, 0)));
            var money = Build.Text("Money", staticCanvas).gameObject.AddComponent<MoneyManager>();
            Build.Text("Player Name", staticCanvas).gameObject.AddComponent<NameManager>();
            var version = Build.Text("Update", staticCanvas, "[NewVersion]").gameObject.AddComponent<VersionChecker>();
            Build.Text("Errors", staticCanvas).gameObject.AddComponent<NetworkSync>().VersionChecker = version;
            var sync = Build.Ui("Sync", staticCanvas).transform;
            Build.Button("Disconnected", sync, "[wakingserver]").gameObject.tag = "SyncButtonDisconnected";
            Build.Inactive(Build.Button("Connected", sync).gameObject).tag = "SyncButtonConnected";
            HomeOptions(staticCanvas);

            var play = Build.Ui("Play", pages[0]);
            var modes = new[] { "0 Modes", "1 Solo", "2 Versus" }.Select(n => MenuPage(play.transform, n)).ToArray();
            var playMenu = play.AddComponent<HorizontalSwipingMenuPlay>();
            playMenu.menus = modes;
            swipe.onSwipeRight.AddListener(() => playMenu.MoveTo(0));
            Build.Inactive(Build.Ui("Flèche A", play.transform));
            Build.Inactive(Build.Ui("Flèche B", play.transform));
            MenuActions(play.transform);
            arcade.arcadeInput = Build.Ui("Arcade Level", modes[1]).AddComponent<InputField>();

            var panels = new[] { Build.Ui("Arcade", pages[2]), Build.Ui("PvP", pages[2]) };
            pages[2].gameObject.AddComponent<DisplayHelper>().list = panels;
            arcade.arcadeMaxText = Build.Text("Max", panels[0].transform);
            arcade.pvpText = Build.Text("Score", panels[1].transform);
            MenuActions(pages[2]);

            var talents = Build.Ui("Talents", pages[1]);
            Build.Text("Count", talents.transform);
            talents.AddComponent<TalentCount>();
            MenuActions(teamPages[0]);
            var skin = Build.Ui("Cristal Type", teamPages[0], typeof(Image)).AddComponent<CristalTypeSwitch>();
            skin.egg = new Sprite { name = "egg" };
            skin.gem = new Sprite { name = "gem" };
            HomeHeroSheet(teamPages[1]);
            HomeDragonSheet(teamPages[2], money, dynamicCanvas.Find("WarningTool").GetComponent<WarningTool>());
        }

        private static void MenuActions(Transform parent)
        {
            var handler = Build.Text("Description", parent).gameObject.AddComponent<MenuActionHandler>();
            handler.okButton = Build.Button("OK", parent, "[Validate]", () => handler.DoAction());
        }

        private static void HomeOptions(Transform canvas)
        {
            var options = Build.Ui("Options", canvas, typeof(Options)).transform;
            Build.Ui("Fond", options, typeof(Image));
            var content = Build.Ui("Contenu", Build.Ui("Cadre", options, typeof(Animator)).transform).transform;
            foreach (var name in new[] { "AnimationsButton", "HeroSelectionHelpButton", "FastLoadingButton", "InGameHintsButton", "BackgroundButton" })
            {
                Build.Text(name, content);
            }
            Build.Ui("NameButton", content, typeof(InputField));
            Build.Text("Version", content).gameObject.AddComponent<Button>();
            foreach (var name in new[] { "MusicButton", "SoundButton" })
            {
                Children(Build.Ui(name, content).transform, "", 0, 4);
            }
        }

        // "fiche perso/content" as HeroSheet reads it, and the list of the 25 heroes (level, or a lock)
        private static void HomeHeroSheet(Transform page)
        {
            var sheet = page.gameObject.AddComponent<HeroSheet>();
            var content = Build.Ui("content", Build.Ui("fiche perso", page).transform).transform;
            foreach (var name in new[] { "nom perso", "Niv chiffre", "PV chiffre", "PM chiffre", "PO chiffre", "talents chiffre" })
            {
                Build.Text(name, content);
            }
            Build.Text("Text", Build.Ui("barre xp fond", content, typeof(Image)).transform);
            var board = content;
            foreach (var name in "1 planche/planches/planche 1/contenent".Split('/'))
            {
                board = Build.Ui(name, board).transform;
            }
            Children(Build.Ui("boutons pouvoirs", board).transform, "boutons pouvoirs ", "pretresse", "war", "singe", "arbre", "ingé");
            Children(Build.Ui("boutons talents", board).transform, "", "coeur j", "coeur r", "energie j", "energie r", "bras j", "bras r", "ailes");
            var cristals = Build.Ui("cristaux", content).transform;
            var trees = Build.Ui("arbre 1", content).transform;
            foreach (var colour in new[] { "bleu", "jaune", "rouge", "vert", "violet" })
            {
                Build.Ui("cristal " + colour, cristals);
                var tree = Build.Ui("fonds " + colour, trees).transform;
                Build.Ui("barre lvl", tree, typeof(Image));
                Children(Build.Ui("boutons pouvoirs", tree).transform, "pouvoir ", 1, 4);
                Children(Build.Ui("boutons comp", tree).transform, "comp ", 1, 5);
                Children(Build.Ui("boutons talents", tree).transform, "", 0, 7);
            }
            var explanation = Build.Ui("explication heros", content).transform;
            Build.Text("Text", Build.Ui("planche 1", explanation).transform);
            Build.Text("Text", Build.Ui("Image", Build.Ui("planche 2", explanation).transform, typeof(Image)).transform);
            Build.Button("planche 3", explanation, "[Upgrade]", sheet.ChooseTalent);
            Build.Text("Talent Hint", content, "[Talents]").gameObject.AddComponent<TalentManager>();

            var heroes = Build.Ui("Heroes", page).transform;
            foreach (var id in Enumerable.Range(1, 25))
            {
                var hero = Build.Ui("Hero " + id, heroes).transform;
                Build.Text("Level", hero).gameObject.AddComponent<HeroLevelDisplay>().heroId = id;
                Build.Ui("Lock", hero, typeof(Image));
            }
        }

        // The dragon (six coloured parts), its description, the unlock button and a lock per power and colour
        private static void HomeDragonSheet(Transform page, MoneyManager money, WarningTool warning)
        {
            var sheet = page.gameObject.AddComponent<DragonSheet>();
            sheet.dragon = Build.Go("Dragon", page).transform;
            foreach (var part in Enumerable.Range(0, 6))
            {
                Build.Go("Part " + part, sheet.dragon, typeof(MeshColorParent), typeof(SpriteRenderer));
            }
            sheet.attention = warning;
            sheet.moneyManager = money;
            sheet.description = Build.Text("Description", page);
            sheet.unlockButton = Build.Button("Unlock", page, "[Unlock]", sheet.ShowUnlockAlert);
            foreach (var id in Enumerable.Range(1, 5))
            {
                Build.Ui("Lock", Build.Ui("Power " + id, page).transform, typeof(Image)).AddComponent<DragonPowerLock>().id = id;
                Build.Ui("Lock", Build.Ui("Colour " + id, page).transform, typeof(Image)).AddComponent<DragonColorLock>().id = id;
            }
        }

        private static void Children(Transform parent, string prefix, int from, int count) =>
            Children(parent, prefix, Enumerable.Range(from, count).Select(i => i.ToString()).ToArray());

        private static void Children(Transform parent, string prefix, params string[] names)
        {
            foreach (var name in names)
            {
                Build.Ui(prefix + name, parent, typeof(Image));
            }
        }

        private static void RegisterHomePrefabs()
        {
        }
    }
}
