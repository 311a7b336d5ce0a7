/*
 * Drives the home screen's item shop, daily quests, chest and cristal packs through console
 * commands. Each test saves a returning player's game with Home, reloads it from Preload and then
 * asserts on both the visible texts and PlayerInfo.PlayerData. Shop actions work in two stages:
 * buying and selling change only the shown money until Validation and the warning dialog's Yes,
 * and No rolls them back. Setting PlayerData to null and reading it again shows what was actually
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// J7 the item shop and bag, J8 daily quests and the chest, J9 cristal packs and ads, on the home screen
public class ShopTests : PlayerTest
{
    /// <summary>
    /// Yes and No answer the warning dialog that Validation opens, committing or undoing the
    /// pending shop changes.
    /// </summary>
    private const string Yes = "click \"Dynamic Canvas/WarningTool/Panel/Yes\"";
    private const string No = "click \"Dynamic Canvas/WarningTool/Panel/No\"";
    private const string Quests = "Static Canvas/Menu/3 Quests";

    /// <summary>
    /// Builds a console command that calls the named InventoryManager method, with any arguments
    /// appended to the method name as in "SelectFromMerchant 31".
    /// </summary>
    private static string Shop(string method) => "call \"Static Canvas\" InventoryManager." + method;

    private static string Press(string button) => $"click \"Static Canvas/Menu/1 Team/Team/3 Items/{button}\"";

    private static string MoneyText => Find<Text>("Static Canvas/Money").text;

    private static string AlertText => Find<Text>("Dynamic Canvas/AlertTool/Message").text;

    /// <summary>
    /// Reads activeSelf, so this checks only the object's own flag, not whether a parent hides it.
    /// </summary>
    private static bool Shown(string path) => Find<UnityEngine.Transform>(path).gameObject.activeSelf;

    private static PlayerData Data => PlayerInfo.PlayerData;

    // A returning player with this saved game reaches home
    private void Home(Action<PlayerData> saved = null)
    {
        // Every test starts the in-process server, so the start reaches home instead of the
        // reconnect page.
        StartServer();
        Data.Name = "Aria";
        saved?.Invoke(Data);
        Data.Save();
        // Clearing PlayerData makes Preload load the game just saved, with the name set, as a
        // returning player.
        PlayerInfo.PlayerData = null;
        Load("Preload");
        Run("key", "wait 8");
        Assert.Equal("MenuPrincipal", Scene);
    }

    private void OpenItems(Action<PlayerData> saved)
    {
        Home(saved);
        // Swipes to menu page 1, then to the team's sub-page 3 where the item buttons that Press
        // clicks live, and only then enables the shop.
        Run("call \"Static Canvas/Menu\" VerticalSwipingMenu.MoveTo 1", "wait 1",
            "call \"Static Canvas/Menu/1 Team/Team\" HorizontalSwipingMenu.MoveTo 3", "wait 1", Shop("Enable"));
    }

    private void OpenQuests() => Run("call \"Static Canvas/Menu\" VerticalSwipingMenu.MoveTo 3", "wait 1",
        "call \"Static Canvas\" QuestManagerNew.Enable", "wait 1");

    private static DailyQuest Quest(int daysAgo, bool done, bool isLong = false)
    {
        // Quests are PvpQuests started daysAgo days before today; CloneAsLong turns one into a
        // long quest, and done fills every step so it can be claimed.
        DailyQuest quest = new PvpQuest { StartDate = DateTime.Today.AddDays(-daysAgo) };
        quest = isLong ? quest.CloneAsLong() : quest;
        quest.CurrentSteps = done ? quest.MaxSteps : 0;
        return quest;
    }

    [Fact]
    public void An_item_bought_and_validated_costs_its_price_goes_in_the_bag_and_once_equipped_is_the_selected_item()
    {
        OpenItems(d => d.CurrentMoney = 100);
        Run(Shop("SelectFromMerchant 31"), Press("Buy"), Press("Validation"), Yes, "wait 1",
            Shop("SelectFromBag 0"), Press("Equip"), "wait 1");

        // Money goes from 100 to 50, so item 31 cost 50; the purchase only counts after Validation
        // and Yes.
        Assert.Equal(50, Data.CurrentMoney);
        Assert.Equal(31, Data.MyBag.Single().Id);
        Assert.Equal(31, Data.SelectedItem.Id);
        PlayerInfo.PlayerData = null;
        // Reloading from the save shows the equipped item was persisted, not only kept in memory.
        Assert.Equal(31, Data.SelectedItem.Id);
    }

    [Fact]
    public void The_shop_refuses_what_money_or_bag_cannot_hold_takes_a_slot_bought_at_once_sells_at_67_percent_and_no_undoes()
    {
        OpenItems(d =>
        {
            d.CurrentMoney = 340;
            // Nine items fill the bag to its size of 9, and the selected item sits at bag slot 5,
            // which the later sale removes.
            d.MyBag = d.AllItems.Take(9).ToList();
            d.SelectedItem = d.MyBag[5];
        });
        Run(Shop("SelectFromMerchant 31"), Press("Buy"));
        // A full bag refuses the purchase before any money is taken, so the shown money stays 340.
        Assert.Equal(Translator.Get("[BagIsFull]"), AlertText);
        Assert.Equal("340", MoneyText);

        // Item 43 is bought first and takes the free slot; the second try at 31 then fails on
        // money rather than space.
        Run(Shop("SelectFromMerchant 43"), Press("Buy"), Shop("SelectFromMerchant 31"), Press("Buy"));
        Assert.Equal(Translator.Get("[NotEnoughMoney]"), AlertText);
        Run(Shop("SelectFromMerchant 36"), Press("Buy"), Shop("SelectFromBag 5"), Press("Sell"));
        Assert.Equal("32", MoneyText);

        // No discards the pending purchases and sale: money returns to 340 and the bag to 9 items
        // with a size of 9.
        Run(Press("Validation"), No, "wait 1");
        Assert.Equal("340", MoneyText);
        Assert.Equal((340, 9, 9), (Data.CurrentMoney, Data.MyBag.Count, Data.BagSize));

        Run(Shop("SelectFromBag 5"), Press("Sell"), Press("Validation"), Yes, "wait 1");
        // Selling slot 5 alone and validating gives 340 + 17 = 357.
        Assert.Equal(357, Data.CurrentMoney);
        Assert.DoesNotContain(Data.MyBag, i => i.Id == 6);
        // Selling the selected item clears the selection.
        Assert.Null(Data.SelectedItem);
    }

    [Fact]
    public void A_new_day_adds_a_short_and_a_long_quest_and_a_claimed_short_quest_pays_its_reward()
    {
        Home(d =>
        {
            // Yesterday's long-quest date and quests make today a new day, so home adds one short
            // and one long quest dated today in front of yesterday's.
            d.LatestLongQuestDate = DateTime.Today.AddDays(-1);
            d.ShortQuests = new List<DailyQuest> { Quest(1, done: true) };
            d.LongQuests = new List<DailyQuest> { Quest(1, done: false, isLong: true) };
        });
        Assert.Equal(new[] { DateTime.Today, DateTime.Today.AddDays(-1) }, Data.ShortQuests.Select(q => q.StartDate));
        Assert.Equal(new[] { DateTime.Today, DateTime.Today.AddDays(-1) }, Data.LongQuests.Select(q => q.StartDate));

        OpenQuests();
        // Short 2 holds yesterday's completed quest; claiming it pays 30 to a player who started
        // with no money and removes it, leaving only today's.
        Run($"click \"{Quests}/Short 2/ShortQuest(Clone)\"", "wait 1");
        Assert.Equal(30, Data.CurrentMoney);
        Assert.Equal(DateTime.Today, Data.ShortQuests.Single().StartDate);
    }

    [Fact]
    public void A_claimed_long_quest_opens_a_chest_that_fills_the_bag_and_closes_only_once_open()
    {
        Home(d =>
        {
            // Today's long-quest date means no new long quest is added, so the one completed quest
            // is the only thing to claim.
            d.LatestLongQuestDate = DateTime.Today;
            d.LongQuests = new List<DailyQuest> { Quest(0, done: true, isLong: true) };
        });
        OpenQuests();
        // The two clicks right after claiming come before the chest can close, so it stays shown
        // even though the bag is already filled and the quest removed.
        Run($"click \"{Quests}/Long 1/LongQuest(Clone)\"", "click \"Dynamic Canvas/Chest/content\"", "click \"Dynamic Canvas/Chest/content\"");
        Assert.NotEmpty(Data.MyBag);
        Assert.Empty(Data.LongQuests);
        Assert.True(Shown("Dynamic Canvas/Chest/content"));

        // After three seconds the chest is open and a click now closes it.
        Run("wait 3", "click \"Dynamic Canvas/Chest/content\"");
        Assert.False(Shown("Dynamic Canvas/Chest/content"));
    }

    [Fact]
    public void Offline_the_home_keeps_the_quests_of_the_last_two_days_and_adds_none()
    {
        Home(d =>
        {
            d.LatestLongQuestDate = DateTime.Today;
            d.ShortQuests = new List<DailyQuest> { Quest(1, done: false), Quest(2, done: false) };
            d.LongQuests = new List<DailyQuest> { Quest(1, done: false, isLong: true) };
        });
        // With the server stopped, reloading home adds no quests, and the short quest from two
        // days ago is dropped while yesterday's stays at Short 1.
        Server.Stop();
        Run("call Navigation Navigation.LoadHome", "wait 8");
        OpenQuests();

        Assert.Equal(DateTime.Today.AddDays(-1), Data.ShortQuests.Single().StartDate);
        Assert.Single(Data.LongQuests);
        Assert.True(Shown(Quests + "/Short 1/ShortQuest(Clone)"));
    }

    [Fact]
    public void A_cristal_pack_adds_nothing_while_unpaid_its_cristals_once_paid_and_an_ad_pays_ten()
    {
        Home();
        Run("call \"Static Canvas/Menu\" VerticalSwipingMenu.MoveTo 4", "wait 1", "call \"Static Canvas\" Purchaser.Enable", "wait 1",
            "click \"Static Canvas/Menu/4 Shop/Pack 1/Buy\"", "wait 1");
        // Purchases are declined until AnswerPaidForTests is set, so the first pack adds nothing
        // and the error shows PaymentDeclined.
        Assert.Equal(0, Data.CurrentMoney);
        Assert.Equal("PaymentDeclined", Find<Text>("Static Canvas/Menu/4 Shop/Error/Text").text);

        UnityPurchasing.AnswerPaidForTests = true;
        Run("click \"Static Canvas/Menu/4 Shop/Pack 2/Buy\"", "wait 1");
        // The paid Pack 2 takes money from 0 to 1500, and the ad then adds 10 and reports its
        // achievement in the output.
        Assert.Equal(1500, Data.CurrentMoney);

        Run("call \"Static Canvas\" Purchaser.ShowAd", "wait 1");
        Assert.Equal(1510, Data.CurrentMoney);
        Assert.Contains("[social] achievement YOUR_AD_ACHIEVEMENT_ID", Output.ToString());
    }

    [Fact]
    public void Money_given_then_taken_before_it_is_counted_ends_at_the_sum_and_is_saved()
    {
        Home(d => d.CurrentMoney = 100);
        MoneyManager.Current().Add(40);
        // Both changes happen before the two-second wait, so the counted total must be 100 + 40 -
        // 50 = 90, both in the text and in the save.
        MoneyManager.Current().Add(-50); // a price paid while the gain is still counted in
        Run("wait 2");
        Assert.Equal("90", MoneyText);
        PlayerInfo.PlayerData = null;
        Assert.Equal(90, Data.CurrentMoney);
    }
}
