// Stand-in for the Unity scene "1PlayerTraining" (the match), built in code (not Unity's file).
// "GameManager" holds GameManager and GameInitializer (NetworkHeroManager finds it by that name), "GameManager/Player1" (Player) and "GameManager/Player2" (AIPlayer) at
// x = 0 and x = 20: each board's cell (x, y) stands at the player's x + 1.2 x, 1.2 y; its four heroes at
// x - 3, y = 7.2, 4.8, 2.4, 0 (lines 0-3); its dragon at x - 7. The timer (tap to pause) is at (12, 8).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CristalWar.UnityPlayer
{
    public static partial class Scenes
    {
        private static void Match()
        {
            var dynamicCanvas = Build.Common();
            var canvas = GameObject.Find("Static Canvas").transform;
            var game = Build.Go("GameManager", null, typeof(GameManager), typeof(GameInitializer));
            var manager = game.GetComponent<GameManager>();
            manager.MaxActionsPerTurn = 3;
            var cheer = Build.Text("Cheer", canvas).gameObject.AddComponent<Cheer>();
            var players = new[] { "Player1", "Player2" }.Select((name, i) => MatchPlayer(game.transform, name, i == 1, cheer)).ToArray();
            manager.Player1 = players[0];
            manager.Player2 = players[1];

            var timer = Build.Ui("Timer", canvas, typeof(BoxCollider2D), typeof(Timer)).GetComponent<Timer>();
            timer.transform.position = new Vector3(12, 8, 0);
            timer.GetComponent<BoxCollider2D>().size = new Vector2(2, 2);
            timer.maxTime = 30;
            timer.filler = Build.Ui("Filler", timer.transform, typeof(Image)).GetComponent<Image>();
            timer.actionLeftText = Build.Text("Actions", timer.transform);
            timer.menuPanel = Build.Inactive(Build.Ui("Pause Menu", dynamicCanvas, typeof(Image)));
            timer.gameManager = manager;
            manager.timer = timer;
            Build.Button("Resume", timer.menuPanel.transform, "[Resume]", timer.Free);
            foreach (var name in new[] { "Player1", "Player2" })
            {
                var power = Build.Ui(name + "Power", canvas, typeof(PowerImageManager));
                Build.Button("Button", power.transform);
                Build.Ui("Icon", power.transform, typeof(Image));
                Build.Ui("GreyIcon", power.transform);
                Build.Ui("Frame", power.transform, typeof(Image));
                Build.Inactive(Build.Ui(name + "Item", canvas));
                Build.Text(name + "Name", canvas);
            }

            var xpPanel = Build.Inactive(Build.Ui("Hero XP Panel", dynamicCanvas));
            var content = Build.Ui("Content", xpPanel.transform);
            foreach (var i in Enumerable.Range(0, 4))
            {
                Build.Ui(i.ToString(), content.transform);
            }
            var victory = Build.Ui("VictoryPanel", dynamicCanvas, typeof(Image), typeof(VictoryPanel), typeof(ButtonHandler));
            victory.GetComponent<Image>().enabled = false;
            var handler = victory.GetComponent<ButtonHandler>();
            foreach (var name in new[] { "Reward", "No Reward" })
            {
                var panel = Build.Inactive(Build.Ui(name, victory.transform)).transform;
                Build.Text("Info Text", panel);
                Build.Text("Amount", panel);
                Build.Ui("Next Icon", panel, typeof(Image));
                Build.Button("Home", panel, null, () => handler.QuitMatch(false));
                Build.Button("Next", panel, "[Next]", () => handler.QuitMatch(true));
            }
            var secondChance = Build.Inactive(Build.Ui("Second Chance", victory.transform, typeof(Animator))).transform;
            Build.Button("Yes", secondChance, "[continuefor]", victory.GetComponent<VictoryPanel>().UseSecondChance);
            Build.Button("No", secondChance, "[no]", victory.GetComponent<VictoryPanel>().DisplayPanel);
            manager.victoryPanel = victory;
            Build.Button("Quit", timer.menuPanel.transform, "[Quit]", () => handler.QuitMatch(false));
            manager.infoPanel = Build.Ui("Info Panel", dynamicCanvas);
            Build.Text("Text", manager.infoPanel.transform);

            var quests = Build.Ui("Quests", dynamicCanvas, typeof(QuestDisplayer)).GetComponent<QuestDisplayer>();
            quests.panel = Build.Inactive(Build.Ui("Panel", quests.transform));
            foreach (var i in Enumerable.Range(1, 6))
            {
                Build.Inactive(Build.Ui("Quest" + i, quests.panel.transform));
                Build.Inactive(Build.Ui("Left chain " + i, quests.panel.transform));
                Build.Inactive(Build.Ui("Right chain " + i, quests.panel.transform));
            }
            var chest = Build.Ui("Chest", dynamicCanvas, typeof(ChestManager));
            var chestContent = Build.Inactive(Build.Ui("content", chest.transform, typeof(Animator))).transform;
            Build.Ui("objets", chestContent);
            Build.Ui("ouvre moi", chestContent);
            Build.Button("Button", chestContent);
            var hints = Build.Ui("InGameHints", dynamicCanvas, typeof(InGameHints));
            Build.Text("Hint", Build.Ui("Background", hints.transform, typeof(Image)).transform);
            Build.Text("GreenEffectAlert", dynamicCanvas).gameObject.AddComponent<Animator>().gameObject.AddComponent<GreenEffectAlert>();
            Build.Inactive(Build.Ui("Network Panel", dynamicCanvas));
            MatchTutorial(dynamicCanvas);
            dynamicCanvas.gameObject.AddComponent<ExceptionHandler>();
            var error = Build.Inactive(Build.Ui("Error Panel", dynamicCanvas));
            Build.Text("ErrorCode", Build.Ui("Planche", Build.Ui("Planche haut", Build.Ui("Content", error.transform).transform).transform).transform);

            var backgrounds = Build.Go("Backgrounds", null, typeof(BackgroundLoader));
            Build.Inactive(Build.Go("Forest", backgrounds.transform, typeof(Background)));
            Build.Inactive(Build.Go("Volcano", backgrounds.transform, typeof(Background)));
            Build.Go("Network", null, typeof(TalkingHub), typeof(ListeningHub), typeof(LobbyHub));
            MatchNetwork(dynamicCanvas);
        }

        // A player: its board, its four heroes (placeholders HeroManager replaces), its dragon (6 coloured
        // parts, the life bar), the low-time alert
        private static Player MatchPlayer(Transform game, string name, bool ai, Cheer cheer)
        {
            var root = Build.Go(name, game, ai ? typeof(AIPlayer) : typeof(Player)).transform;
            root.position = new Vector3(ai ? 20 : 0, 0, 0);
            // the tutorial's board and heroes point at the swap they wait for with a hand of their own
            var board = Build.Go("CristalManager", root, ai ? typeof(AICristalManager) : typeof(CristalManager), typeof(Animator), typeof(HandManager))
                .GetComponent<CristalManager>();
            board.transform.localPosition = new Vector3(3.6f, 3.6f, 0);
            board.rows = board.columns = 7;
            board.cristalPrefabs = new Cristal[0];
            board.destructionDuration = 0.5f;
            // a little longer than Cristal.FallFrom's 0.5 s, so the fallen cristals have settled when the board is checked
            board.fallDuration = 0.52f;
            board.cheer = cheer;
            var heroes = Build.Go("HeroManager", root, ai ? typeof(AIHeroManager) : typeof(HeroManager), typeof(HandManager)).transform;
            foreach (var line in Enumerable.Range(0, 4))
            {
                var hero = HeroBody("Hero " + line, heroes, typeof(Hero));
                hero.transform.localPosition = new Vector3(-3, 7.2f - 2.4f * line, 0);
                hero.GetComponent<Hero>().Line = line;
            }
            var dragon = Build.Go("Dragon", root, typeof(Animator)).transform;
            dragon.localPosition = new Vector3(-7, 3.6f, 0);
            foreach (var i in Enumerable.Range(1, 6))
            {
                Build.Go("Part " + i, dragon, typeof(SpriteRenderer), typeof(MeshColorParent));
            }
            var player = root.GetComponent<Player>();
            player.cameraAnimatorTrigger = name;
            player.dragonX = dragon.position.x;
            player.lifeManager = Build.Go("Life", dragon, typeof(BarManager)).GetComponent<BarManager>();
            player.lifeManager.textMeshes = new[] { Build.Go("Value", player.lifeManager.transform, typeof(TextMesh)).GetComponent<TextMesh>() };
            Build.Go("TimerAlerter", root, typeof(SpriteRenderer), typeof(AudioSource), typeof(TimerAlerter));
            return player;
        }
    }
}
