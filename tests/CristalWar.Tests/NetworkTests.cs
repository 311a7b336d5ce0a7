using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CristalWar.Server;
using Newtonsoft.Json;
using UnityEngine.UI;
using Xunit;

// J16-J18: online PvP against an opponent that the test plays with HTTP (as the protocol says), the bot
// match when nobody comes, and the network test panel
public class NetworkTests : PlayerTest
{
    private const string Board2 = "GameManager/Player2/CristalManager";
    /// <summary>
    /// Every request asks for its connection to be closed, so no connection stays open across a
    /// Server.Stop and a new server on the same port.
    /// </summary>
    private static readonly HttpClient Http = new HttpClient { DefaultRequestHeaders = { ConnectionClose = true } };

    // A returning player chooses "online with items" and validates the team; `opponent` joins first, before the
    // player's many requests from the start to the match
    private void Online(double joinWait = 120, int pvp = 0, string name = "Aria", Action opponent = null)
    {
        // The server starts before the opponent joins, so Globals.SERVER_BASE_URL already points
        // at it when Join posts.
        StartServer(joinWaitSeconds: joinWait);
        AIManager.UseItems = true; // the mode chosen below, which the opponent joins with
        opponent?.Invoke();
        PlayerInfo.PlayerData.Name = name;
        PlayerInfo.PlayerData.PvPScore = pvp;
        PlayerInfo.PlayerData.Save();
        // Dropping the cached data makes the next start load the saved game, as for a returning
        // player.
        PlayerInfo.PlayerData = null;
        Load("Preload");
        Run("key", "wait 9", "call \"Static Canvas/Menu/0 Play/Play/Description\" MenuActionHandler.DoAction 15", "wait 6",
            "click \"Static Canvas/Selection/Next\"", "wait 9");
        Assert.Equal("1PlayerTraining", Scene);
    }

    /// <summary>
    /// The task is returned, not awaited, so Join can stay pending while the player joins; a failed
    /// request throws only when Result is read.
    /// </summary>
    private static Task<string> Post(string path, object body) => Http.PostAsync(
        Globals.SERVER_BASE_URL + path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"))
        .ContinueWith(t => t.Result.Content.ReadAsStringAsync().Result);

    private static string Get(string path) => Http.GetStringAsync(Globals.SERVER_BASE_URL + path).Result;

    // The opponent "Bran" joins first (so moves first) with the player's own team
    private static Task<string> Join(int pvp = 0)
    {
        var bran = JsonPlayer.Get("bran");
        bran.PlayerName = "Bran";
        bran.PvpScore = pvp;
        // The answer is the opponent the server paired Bran with, so this task completes only once
        // the player has joined too.
        return Post("play/bran/joingame", bran);
    }

    /// <summary>
    /// This blocks until the server answers, so Bran's actions reach it in the order they are sent.
    /// </summary>
    private static void Send(GameAction.ACTION action, int x1 = 0, int y1 = 0, int x2 = 0, int y2 = 0) =>
        _ = Post("play/bran/actions", new GameAction { Action = action, XStart = x1, YStart = y1, XEnd = x2, YEnd = y2 }).Result;

    // Bran ends his turn; waits until the player's turn has begun and its board is refilled
    private void EndBransTurn()
    {
        Send(GameAction.ACTION.EndTurn);
        var player1 = Find<Player>("GameManager/Player1");
        // About 30 s of game time at 0.1 s a try; WaitFor gives up silently, so a later assert
        // shows the failure.
        WaitFor(() => GameManager.ActivePlayer == player1 && player1.state == Player.STATE.Ready, tries: 300);
    }

    // The player swaps the first two different cristals of its bottom row; returns the first one's x
    private int SwapOnMyBottomRow()
    {
        var mine = Find<CristalManager>("GameManager/Player1/CristalManager").cristals;
        // i stops at 5 so i + 1 stays on the row; First throws if all seven cells share one type.
        var x = Enumerable.Range(0, 6).First(i => mine[i, 0].Type != mine[i + 1, 0].Type);
        // Cells are 1.2 apart in world units; Invariant keeps '.' as the decimal mark, e.g. x = 2
        // gives "drag 2.4 0 3.6 0".
        Run(FormattableString.Invariant($"drag {1.2f * x} 0 {1.2f * (x + 1)} 0"), "wait 2");
        return x;
    }

    [Fact]
    public void Two_players_share_the_seed_and_each_board_replays_the_other_players_swap()
    {
        Task<string> join = null;
        Online(opponent: () => join = Join());
        var me = JsonConvert.DeserializeObject<JsonPlayer>(join.Result);
        Assert.Equal(("Aria", true), (me.PlayerName, me.IsFirst));
        Assert.Equal("Bran", Find<Text>("Static Canvas/Player2Name").text);
        Assert.Equal(Get("play/bran/seed"), Get($"play/{LobbyHub.Current().GetConnectionId()}/seed"));

        var board = Find<CristalManager>(Board2).cristals;
        var (a, b) = (board[2, 3], board[2, 4]);
        Send(GameAction.ACTION.SwitchCristals, 2, 3, 2, 4);
        // WaitFor does not fail on its own, so the assert below checks that the swap really ran.
        WaitFor(() => Output.ToString().Contains("Execute SwitchCristals"), tries: 300);
        Assert.Contains("Execute SwitchCristals", Output.ToString());
        Assert.Equal((2, 4, 2, 3), (a.X, a.Y, b.X, b.Y)); // as the swap leaves them, before a line it makes breaks and falls

        EndBransTurn();
        var x = SwapOnMyBottomRow();
        // Index 2 of the match's actions: Bran's swap is 0, his end of turn 1, then the player's
        // swap.
        var sent = JsonConvert.DeserializeObject<GameAction>(Get("play/bran/actions/2"));
        Assert.Equal((GameAction.ACTION.SwitchCristals, x, 0, x + 1, 0), (sent.Action, sent.XStart, sent.YStart, sent.XEnd, sent.YEnd));
    }

    [Fact]
    public void A_swap_made_while_the_server_is_down_reaches_the_opponent_once_the_server_is_back()
    {
        Task<string> join = null;
        Online(opponent: () => join = Join());
        _ = join.Result;
        EndBransTurn();
        // Stopped during the player's turn, so the swap below is made with no server to reach.
        Server.Stop();
        var x = SwapOnMyBottomRow();

        // Same port, so the client's SERVER_BASE_URL still points at the new server.
        Server = new GameServer(Server.Port);
        Server.Start();
        var me = LobbyHub.Current().GetConnectionId();
        // Both join at once since the server pairs them; the new match's action list starts again
        // at 0.
        Task.WaitAll(Post($"play/{me}/joingame", JsonPlayer.Get(me)), Join()); // the same two players in the server's new match
        // The server answers "null" until the action exists; up to 60 one-second waits for the
        // client to resend.
        WaitFor(() => Get("play/bran/actions/0") != "null", "wait 1", 60);
        var sent = JsonConvert.DeserializeObject<GameAction>(Get("play/bran/actions/0"));
        Assert.NotNull(sent);
        Assert.Equal((GameAction.ACTION.SwitchCristals, x, x + 1), (sent.Action, sent.XStart, sent.XEnd));
    }

    [Fact]
    public void An_opponent_who_quits_gives_the_win_and_the_pvp_score_of_PvpCalculator()
    {
        Task<string> join = null;
        Online(pvp: 1000, opponent: () => join = Join(1500));
        _ = join.Result;
        // 1000 less the entry's 25.
        Assert.Equal(975, PlayerInfo.PlayerData.PvPScore);
        Send(GameAction.ACTION.Quit);
        Run("wait 2");

        // the win after the entry's -25: 975 + 55 + (1500 - 975) / 50
        Assert.Equal(1040, PlayerInfo.PlayerData.PvPScore);
        Assert.Equal(Translator.Get("[Victory]"), Find<Text>("Dynamic Canvas/VictoryPanel/No Reward/Info Text").text);
        // The server holds the same score, so the win is sent to it, not only saved on the device.
        Assert.Equal(1040, JsonConvert.DeserializeObject<PlayerData>(Get("api/PlayerData/" + PlayerInfo.PlayerData.UserID)).PvPScore);
    }

    [Fact]
    public void A_server_lost_during_the_opponents_turn_shows_unreachable_in_the_network_panel()
    {
        Task<string> join = null;
        Online(opponent: () => join = Join());
        _ = join.Result;
        // Bran moves first, so the server is lost during the opponent's turn.
        Server.Stop();
        Run("wait 2");
        Assert.Contains(Translator.Get("[ServerUnreachable]"), Find<Text>("Dynamic Canvas/Network Panel/Content/Planche haut").text);
        Assert.True(Find<DescendingMenuHandler>("Dynamic Canvas/Network Panel").gameObject.activeSelf);
    }

    [Fact]
    public void A_lone_player_gets_the_bot_match_whose_loss_lowers_its_level()
    {
        // No opponent joins within the half second, so the server gives the player a local match.
        Online(joinWait: 0.5);
        Assert.Contains("JoinGame: launching local match", Output.ToString());
        Assert.IsType<SimulatedPlayer>(Find<Player>("GameManager/Player2"));
        Assert.False(Find<Text>("Dynamic Canvas/Network Panel/Content/Planche haut").gameObject.activeInHierarchy);

        // Damage far above any health ends the match as a loss.
        Run("call GameManager/Player1 Player.Damage 100000", "wait 2");
        Assert.Equal(-1, PlayerInfo.PlayerData.NetworkLocalVersusLevel);
        Assert.Equal(0, PlayerInfo.PlayerData.PvPScore); // -25 at the entry, a loss never goes below 0
    }

    [Fact]
    public void The_player_named_network_gets_the_test_panel_whose_notify_comes_back()
    {
        // Only this name brings up the network test panel.
        Online(joinWait: 0.5, name: "network");
        Run("call \"Dynamic Canvas/Network Tester\" NetworkTester.SendNotification", "wait 2");
        Assert.Contains("Message reçu (Test)", Find<Text>("Dynamic Canvas/Network Tester/NetworkTesterInfo").text);
    }
}
