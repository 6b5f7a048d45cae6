// J4-J6, J8-J12, J15: the menu's jobs over the REST server, through the example's menu scene (its pages and
// buttons) and the stand-in server in-process.
using System.Linq;
using MainMenuUI;
using Newtonsoft.Json;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The "engine" collection makes xUnit run these tests one at a time. They all read the same
/// statics (Game.Find, User.Instance, MainManager, PlayerPrefs), so overlapping tests would see
/// each other's scenes and prefs.
/// </summary>
[Collection("engine")]
public class MenuTests
{
    // Logs in the seed's "Tester" (2000 stars, 100 medals, 12 wins, tutorial done) and waits for the first page.
    private static Game Menu(string device = "device-0001")
    {
        // Each call builds its own Game. The caller disposes it through its using block, so every
        // test starts from the seed's state.
        var game = new Game();
        game.Launch(device);
        // The wait also needs MainManager.USERSHOP, not just the page, before any test presses a
        // button. Asserting RunUntil's result turns a condition that never holds into a failure.
        Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && MainManager.USERSHOP != null));
        Host.RunFrames(2);
        return game;
    }

    /// <summary>
    /// Reads the server-side record for the device. Tests compare it with User.Instance to check
    /// that both sides agree after a reply.
    /// </summary>
    private static GameServer.Player Player(Game game, string device = "device-0001") => game.Server.State.FindByDevice(device);

    // Opens a page from its first-page button and waits until it shows.
    private static void Open(Game game, string button, string page)
    {
        // Game.Type takes a console command, and "press" clicks the named button. The wait that
        // follows covers pages that appear only after a server reply.
        Game.Type("press " + button);
        Assert.True(game.RunUntil(() => Game.Find(page) != null));
        Host.RunFrames(2);
    }

    /// <summary>
    /// Checks both dialog kinds, so a test passes whichever one shows the message key.
    /// </summary>
    private static bool Dialog(string text) => Game.Text("Dialog/Message") == text || Game.Text("ErrorDialog/Message") == text;

    /// <summary>
    /// First throws when no entry has that card id, so a missing card fails the test rather than
    /// yielding a default.
    /// </summary>
    private static Deck Cell(System.Collections.Generic.IEnumerable<Deck> deck, uint card) => deck.First(d => d.user_card_id == card);

    [Fact]
    public void J4_DraggedCardsFollowTheGridAndSaveSendsTheDeck()
    {
        using (var game = Menu())
        {
            Open(game, "strategyButton", "StrategyPanel");
            // The cards are captured before the moves, because the slot objects are read again
            // after the layout changes.
            UserCard first = Game.Find("Slot1").GetComponent<ArmyStrategyObject>().Card;
            UserCard second = Game.Find("Slot2").GetComponent<ArmyStrategyObject>().Card;
            // Slot 1 (1,1) to the empty cell (3,3); slot 2 (1,2) onto slot 3's cell (1,3): the two swap.
            Game.Type("move Slot1 2 2");
            // Move arguments are grid offsets: Slot1 at (1,1) plus (2,2) lands on (3,3), and Slot2
            // at (1,2) plus (0,1) lands on (1,3).
            Game.Type("move Slot2 0 1");
            Game.Type("press SaveButton");
            // The save reaches the server asynchronously, so only the first check waits. Once it
            // holds, the reply has been stored and the next checks read it at once.
            Assert.True(game.RunUntil(() => Player(game).Grids.Any(g => g.UserCardId == first.ID && g.X == 3 && g.Y == 3)));
            Assert.Contains(Player(game).Grids, g => g.UserCardId == second.ID && g.X == 1 && g.Y == 3);
            // Slot3 is read after the swap; the assertion expects its card in the cell slot 2
            // left, (1,2).
            UserCard third = Game.Find("Slot3").GetComponent<ArmyStrategyObject>().Card;
            Assert.Contains(Player(game).Grids, g => g.UserCardId == third.ID && g.X == 1 && g.Y == 2);

            // The second tab keeps its own layout on this device only.
            Game.Type("press Tab2");
            // Tab two writes the "deck" PlayerPrefs key, and its layout is read only after that
            // key exists.
            Assert.True(game.RunUntil(() => PlayerPrefs.HasKey("deck")));
            Game.Type("move Slot1 -2 -2");
            Game.Type("press SaveButton");
            Assert.Equal(1, Cell(JsonConvert.DeserializeObject<Deck[]>(PlayerPrefs.GetString("deck")), first.ID).x);
            Assert.Contains(Player(game).Grids, g => g.UserCardId == first.ID && g.X == 3);
            // A second click on the shown tab keeps both layouts: tab one's is not stored as tab two's, tab two's is not sent.
            Game.Type("press Tab1");
            Game.Type("press Tab1");
            Assert.Equal(1, Cell(JsonConvert.DeserializeObject<Deck[]>(PlayerPrefs.GetString("deck")), first.ID).x);
            Game.Type("press Tab2");
            // Each tab press may show Loading. Waiting for it to go before the next press keeps
            // the two presses from overlapping.
            Assert.True(game.RunUntil(() => Game.Find("Loading") == null));
            Game.Type("press Tab2");
            Assert.True(game.RunUntil(() => Game.Find("Loading") == null));
            Assert.Contains(Player(game).Grids, g => g.UserCardId == first.ID && g.X == 3);

            // The next login shows the saved deck.
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null));
            Assert.Equal(3, Cell(User.Instance.grids, first.ID).x);
            Assert.Equal(3, Cell(User.Instance.grids, first.ID).y);
        }
    }

    [Fact]
    public void J5_UpgradeCostsTheCardsPriceInStarsAndRaisesItsDegree_TooFewStarsIsRefused()
    {
        using (var game = Menu())
        {
            Open(game, "armiesButton", "ArmiesPanel");
            // The card is found by its catalogue name; its degree starts at 2 on both client and
            // server.
            UserCard soldier = User.Instance.cards.First(c => c.card.name == "SimpleSoldier");
            Assert.True(game.RunUntil(() => Game.Find("Copies/CopyRow(Clone)/UpgradeButton") != null));

            // The server has fewer stars than the client shows: it answers notEnoughStar (402).
            Player(game).Star = 100;
            Game.Type("press Copies/CopyRow(Clone)/UpgradeButton");
            Game.Type("press UpgradeCardButton");
            Assert.True(game.RunUntil(() => Dialog("lowGold")));
            Assert.Equal(2, soldier.degree);
            Assert.Equal(2, Player(game).Cards.First(c => c.ID == soldier.ID).Degree);
            Game.Type("press OkButton");

            // Raising the server's stars back to 2000 makes the same request succeed.
            Player(game).Star = 2000;
            Game.Type("press Copies/CopyRow(Clone)/UpgradeButton");
            Game.Type("press UpgradeCardButton");
            Assert.True(game.RunUntil(() => Game.Find("UpgradeCardPanel") != null));
            // Degree 2 -> 3 costs upgrade_prices[1] = 150 stars and upgradeNumber[1] = 4 of the 5 cards.
            soldier = User.Instance.cards.First(c => c.card.name == "SimpleSoldier");
            Assert.Equal(3, soldier.degree);
            // Five copies less the four spent leave 1.
            Assert.Equal(1, soldier.number);
            // 2000 stars less the 150 price gives 1850, which the top bar and the server must also
            // show.
            Assert.Equal(1850, User.Instance.star);
            Assert.Equal("1850", Game.Text("TopBar/Stars"));
            Assert.Equal(1850, Player(game).Star);
            Assert.Equal(3, Player(game).Cards.First(c => c.ID == soldier.ID).Degree);
        }
    }

    [Fact]
    public void J5_AHiddenCardIsLeftOut_ACardAtItsTopDegreeOffersNoUpgradeNorBuy()
    {
        // A plain Game is used instead of Menu, because the seed and the owned card must be edited
        // before the first launch.
        using (var game = new Game())
        {
            // The first card by order is hidden; the next, the Sniper, is at its top degree with 100 copies.
            game.Server.State.Seed["cards"][0]["cardState"] = "HIDEEN";
            // The server state already exists before launch, so the owned Sniper can be set to
            // degree 6 with 100 copies.
            GameServer.Player.OwnedCard sniper = Player(game).Cards.First(c => c.CardId == 2);
            sniper.Degree = 6;
            sniper.Number = 100;
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null));
            Open(game, "armiesButton", "ArmiesPanel");
            // The Sniper heads both the copies list and the card list, so the hidden first card
            // has no row in either.
            Assert.Equal("Sniper", Game.Text("Copies/CopyRow(Clone)/Name"));
            Assert.Null(Game.Find("Copies/CopyRow(Clone)/BuyButton"));
            Assert.Null(Game.Find("Copies/CopyRow(Clone)/_upgradeAvailableGo"));
            Assert.Equal("Sniper", Game.Text("Cards/CardRow(Clone)/Name"));
            // Passing true to GetComponentsInChildren includes inactive children. The marker is
            // found even while hidden, and its activeSelf can then be checked as false.
            Transform[] firstRow = Game.Find("Cards/CardRow(Clone)").GetComponentsInChildren<Transform>(true);
            Assert.False(firstRow.First(t => t.name == "_upgradeCardPreAvailableGo").gameObject.activeSelf);
        }
    }

    // Taps the reward panel through every reward (the card animation's end allows the next), then closes it.
    private static void TakeRewards(Game game, bool watchAd = false)
    {
        Assert.True(game.RunUntil(() => Game.Find("OpenChestPanel") != null));
        // The loop is capped at 10 taps so a panel that never shows Close cannot loop forever; it
        // stops early once Close appears.
        for (int i = 0; i < 10 && Game.Find("OpenChestPanel/Close") == null; i++)
        {
            // Each tap waits until the card animation allows the next card or a reward tile is
            // shown; a tap before then could be ignored.
            Assert.True(game.RunUntil(() => OpenChestManager.AllowNextCard || Game.Find("RewardTile(Clone)") != null));
            Game.Type("press ChestTap");
            Host.RunFrames(2);
        }
        if (watchAd)
        {
            Assert.True(game.RunUntil(() => Game.Find("AdRewardTile(Clone)") != null));
            Game.Type("press AdRewardTile(Clone)");
            // The count text stays empty until the video bonus reply fills it, and only then is
            // the panel closed.
            Assert.True(game.RunUntil(() => !string.IsNullOrEmpty(Game.Text("AdRewardTile(Clone)/Count"))));
        }
        Game.Type("press OpenChestPanel/Close/CloseButton");
        // No frames are run between the close press and this check, so the panel must leave in the
        // same step.
        Assert.Null(Game.Find("OpenChestPanel"));
    }

    [Fact]
    public void J6_UnlockStartsTheTimer_WhileItRunsAnotherChestOpensForMedals()
    {
        using (var game = Menu())
        {
            Game.Type("press Chest1/ChestButton");
            Game.Type("press ChestPanelButton");
            var chest1 = Player(game).Chests.First(c => c.Slot == 1);
            // The countdown is keyed by the server's chest ID and exists only once the unlock
            // reply has been handled.
            Assert.True(game.RunUntil(() => TimeManager.Instance.ChestRemainingTime.ContainsKey(chest1.ID)));
            // woodBackpack: 3 hours.
            Assert.InRange(game.Server.State.SecondsUntil(chest1.UnlockEndsAt.Value), 10790, 10800);
            Assert.InRange(TimeManager.Instance.ChestRemainingTime[chest1.ID], 10790, 10800);

            // silverBackpack (8 hours) while another unlocks: ceil(8 * 5) = 40 medals, then its medal reward (2).
            Game.Type("press Chest2/ChestButton");
            Game.Type("press ChestPanelButton");
            TakeRewards(game);
            // 100 medals less 40 for opening, plus the chest's medal reward of 2, gives 62.
            Assert.Equal(62, Player(game).Medal);
            Assert.Equal(62, User.Instance.medal);
            Assert.Equal(Player(game).Star, User.Instance.star);
            Assert.DoesNotContain(User.Instance.chests, c => c.slot == 2);
            // Card counts are compared as sums, since the rewards can land on any owned cards.
            Assert.Equal(Player(game).Cards.Sum(c => c.Number), User.Instance.cards.Sum(c => c.number));
        }
    }

    [Fact]
    public void J6_AnUnlockingChestOpenedForMedalsLetsAnotherUnlock_ItsCostIsTheOneChecked()
    {
        using (var game = Menu())
        {
            // woodBackpack, while it unlocks, opens for ceil(3 * 5) = 15 medals; it counts down no more, so silverBackpack unlocks.
            var chest2 = Player(game).Chests.First(c => c.Slot == 2);
            Game.Type("press Chest1/ChestButton");
            Game.Type("press ChestPanelButton");
            // The gem label shows the open-now price, ceil(3 × 5) = 15, only while the chest
            // unlocks.
            Assert.True(game.RunUntil(() => Game.Text("Chest1/_gemLabel") == "15"));
            Game.Type("press Chest1/ChestButton");
            Game.Type("press ChestPanelButton");
            TakeRewards(game);
            Assert.Equal(85, Player(game).Medal);
            Game.Type("press Chest2/ChestButton");
            Game.Type("press ChestPanelButton");
            Assert.True(game.RunUntil(() => TimeManager.Instance.ChestRemainingTime.ContainsKey(chest2.ID)));
            Assert.Equal(85, Player(game).Medal);

            // Its countdown ends before the reply: the 40 medals checked are taken, then its medal reward (2).
            int star = User.Instance.star;
            Game.Type("press Chest2/ChestButton");
            Game.Type("press ChestPanelButton");
            // The countdown is set to zero right after the press, before the reply. The client's
            // timer ends while the request is in flight, and the 40-medal price it checked is the
            // one charged.
            TimeManager.Instance.ChestRemainingTime[chest2.ID] = 0;
            Assert.True(game.RunUntil(() => Game.Find("OpenChestPanel") != null));
            Assert.Equal(45, User.Instance.medal);
            TakeRewards(game);
            Assert.Equal(47, User.Instance.medal);
            var logged = GoogleAnalyticManager.Instance.googleAnalytics.events.Select(e => e.action).ToList();
            Assert.Contains("Source Medal Backpack: 2", logged);
            // The star event's amount must equal the stars this chest gave, taken as the
            // difference from the count saved before opening.
            Assert.Contains("Source Star Backpack: " + (User.Instance.star - star), logged);
        }
    }

    [Fact]
    public void J6_OpenFreeAndWarChestsGiveTheirRewards_TheVideoBonusOnce()
    {
        using (var game = Menu())
        {
            int star = Player(game).Star;
            Game.Type("press Chest3/ChestButton");
            TakeRewards(game, watchAd: true);
            // goldBackpack gives 100-200 stars and 5 medals; the video bonus 40-80 stars more, kept after closing.
            Assert.InRange(User.Instance.star - star, 140, 280);
            Assert.Equal(Player(game).Star, User.Instance.star);
            // 100 medals plus the chest's 5 gives 105.
            Assert.Equal(105, User.Instance.medal);
            var again = new OpenChestResult();
            // A second video bonus request for the same opened chest would set again to null in
            // its success callback. After 30 frames it is still not null, so the callback never
            // ran.
            ServerManager.Instance.VideoChest(Player(game).ChestOpened, r => again = null);
            Host.RunFrames(30);
            Assert.NotNull(again);

            Game.Type("press FreeChestButton");
            TakeRewards(game);
            // The free chest moves its next time past the server's now. The press two frames later
            // must therefore show freeChestError.
            Assert.True(Player(game).NextFreeChest > game.Server.State.Now);
            Host.RunFrames(2);
            Game.Type("press FreeChestButton");
            Assert.True(Dialog("freeChestError"));

            Assert.Equal("10", Game.Text("WarChest/Count"));
            Game.Type("press WarChestButton");
            TakeRewards(game);
            // Opening the war chest spends its whole count of 10.
            Assert.Equal(0, Player(game).WarChest);
            Assert.Equal(Player(game).Star, User.Instance.star);
        }
    }

    [Fact]
    public void J8_AnAchievementIsSentOnlyWhenItBeatsTheStoredValue_AlbumClaimPaysOnce()
    {
        using (var game = Menu())
        {
            Assert.Equal("victory3", UserAchievement.FindAchievement("victory3").achievement.key);
            // Adding 3 to victory3 is sent to the server, and both sides then hold 3.
            AchievementKeys.Instance.AddAchievement("victory3", 3);
            Assert.True(game.RunUntil(() => Player(game).Achievements["victory3"].Value == 3));
            Assert.True(game.RunUntil(() => UserAchievement.FindAchievement("victory3").value == 3));
            // The server is reset to 0 while the client keeps 3. Adding 2 does not beat the stored
            // 3, so nothing is sent and the server stays at 0.
            Player(game).Achievements["victory3"].Value = 0;
            AchievementKeys.Instance.AddAchievement("victory3", 2);
            Host.RunFrames(30);
            Assert.Equal(0, Player(game).Achievements["victory3"].Value);
            // Restoring 3 on the server makes the album claim valid.
            Player(game).Achievements["victory3"].Value = 3;

            // Gum 2 is victory3 (order 2): claiming pays its 50 stars.
            Open(game, "albumButton", "AlbumPanel");
            Game.Type("press Gum2/NotClaimed/ClaimButton");
            // 2000 stars plus the claim's 50 gives 2050, and the claimed gum swaps its button for
            // the Claimed mark.
            Assert.True(game.RunUntil(() => User.Instance.star == 2050));
            Assert.Equal(2050, Player(game).Star);
            Assert.Null(Game.Find("Gum2/NotClaimed/ClaimButton"));
            Assert.NotNull(Game.Find("Gum2/Claimed"));
            bool paid = false;
            // A direct second claim never calls its callback, and the server's stars stay at 2050.
            ServerManager.Instance.ClaimAchievemenet("victory3", () => paid = true);
            Host.RunFrames(30);
            Assert.False(paid);
            Assert.Equal(2050, Player(game).Star);

            // A match starts a new batch (MatchManager): its end event waits for both of its replies.
            AchievementKeys.Instance.SetAchievementJobZero();
            var ends = new System.Collections.Generic.List<bool>();
            // The handler records whether both values had arrived when the batch end fired.
            AchievementKeys.Instance.OnAchievementJobEnd = () => ends.Add(UserAchievement.FindAchievement("kill50").value == 50 && UserAchievement.FindAchievement("insta").value == 1);
            AchievementKeys.Instance.AddAchievement("kill50", 50);
            AchievementKeys.Instance.AddAchievement("insta");
            Assert.True(game.RunUntil(() => ends.Contains(true)));
            // Exactly one end event, fired after both replies, is expected.
            Assert.Equal(new[] { true }, ends);
        }
    }

    [Fact]
    public void J9_InboxShowsTheNewestMessage_AClaimPaysOnce_CloseMarksItSeen()
    {
        using (var game = new Game())
        {
            // A newer message that pays 5 medals (claimType 1).
            ((Newtonsoft.Json.Linq.JArray)game.Server.State.Seed["messages"]).Add(new Newtonsoft.Json.Linq.JObject
            {
                ["id"] = 4, ["title"] = "medalTitle", ["message"] = "medalText", ["fromTime"] = "2024-01-04T00:00:00Z",
                ["toTime"] = "2099-01-01T00:00:00Z", ["type"] = "Claim", ["claimType"] = 1, ["claimAmunt"] = 5, ["available"] = true,
            });
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null));
            Game.Type("press MessageButton");
            Assert.True(game.RunUntil(() => Game.Find("InboxPanel") != null));
            Assert.Equal("medalTitle", Game.Text("InboxPanel/Title"));
            Game.Type("press InboxPanel/ClaimButton");
            // 100 medals plus the claimed 5 gives 105; the claim also closes the panel.
            Assert.True(game.RunUntil(() => User.Instance.medal == 105));
            Assert.Equal(105, Player(game).Medal);
            Assert.True(game.RunUntil(() => Game.Text("TopBar/Medals") == "105"));
            Assert.Null(Game.Find("InboxPanel"));

            // A second claim is refused (403).
            Game.Type("press MessageButton");
            Assert.True(game.RunUntil(() => Game.Find("InboxPanel") != null));
            Game.Type("press InboxPanel/ClaimButton");
            Assert.True(game.RunUntil(() => Dialog("claimMessageError")));
            Assert.Equal(105, Player(game).Medal);

            Game.Type("press InboxPanel/CloseButton");
            Assert.True(game.RunUntil(() => Game.Find("InboxPanel") == null));
            Assert.True(MainManager.MESSAGES.Last().seen);
            // SeenMessages holds longs, so the id is written as 4L for Contains to match.
            Assert.Contains(4L, Player(game).SeenMessages);

            // An empty inbox opens no panel.
            ((Newtonsoft.Json.Linq.JArray)game.Server.State.Seed["messages"]).Clear();
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && MainManager.MESSAGES.Count == 0));
            Game.Type("press MessageButton");
            // The host runs for a while so that a panel the client would open has time to appear.
            Host.RunFor(2);
            Assert.Null(Game.Find("InboxPanel"));
        }
    }

    [Fact]
    public void J10_TheTournamentEntryChargesItsMedalsAndStartsTheTour_TooFewMedalsAsksToShop()
    {
        using (var game = Menu())
        {
            Open(game, "scenarioButton", "EventsPanel");
            Assert.NotNull(Game.Find("EventsMain/Tournoment"));
            Game.Type("press EnterButton");
            Assert.True(game.RunUntil(() => Game.Find("TournomentPanel") != null));
            // Entering the tour takes its fee from 100 medals, leaving 90 on both client and
            // server.
            Assert.Equal(90, User.Instance.medal);
            Assert.Equal(90, Player(game).Medal);
            Assert.Equal("soldierTour", User.Instance.tour.tour.name);
            Assert.Equal(1, Player(game).Tour.TourId);
            Assert.Equal("soldierTour", Game.Text("TournomentPanel/Name"));
            // Each step shows its own reward's mark only: the first medal mark is on the second step (stars, medals, ...).
            Assert.Equal(Game.Find("TournomentPanel/Roadmap").transform.GetChild(1), Game.Find("Roadmap/RoadmapStep(Clone)/_mdGo").transform.parent);

            // The tour is cleared and the medals are lowered on the client only. SetSenarios
            // refreshes the page, so Enter checks the local 5 medals while the server still holds
            // 90.
            User.Instance.tour = null;
            User.Instance.medal = 5;
            Game.Type("EventsPanel.SetSenarios");
            Game.Type("press EnterButton");
            Assert.True(Dialog("lowMedalQ"));
            Assert.Equal(90, Player(game).Medal);
            // Yes opens the shop on its medal tab and closes the dialog.
            Game.Type("press YesButton");
            Assert.True(game.RunUntil(() => Game.Find("ShopPanel/MedalsSection") != null));
            // The shop opens on its medal section, with the offers section absent.
            Assert.Null(Game.Find("ShopPanel/OffersSection"));
            Assert.False(Dialog("lowMedalQ"));
        }
    }

    [Fact]
    public void J11_LeaderboardListsTrophyAndWinsRowsAndTheUsersOwn()
    {
        using (var game = Menu())
        {
            Open(game, "leaderboardButton", "LeaderboardPanel");
            // The wait ends once both rank labels show 2, that is, once the leaderboard reply has
            // filled the page.
            Assert.True(game.RunUntil(() => Game.Text("MyWins/Rank") == "2" && Game.Text("MyTrophies/Rank") == "2"));
            Assert.Equal("Commander", Game.Text("TrophiesScroll/Trophies/Row(Clone)/Name"));
            Assert.Equal("1200", Game.Text("TrophiesScroll/Trophies/Row(Clone)/Score"));
            // The trophies and wins lists each hold three rows.
            Assert.Equal(3, Game.Find("TrophiesScroll/Trophies").transform.childCount);
            Assert.Equal(3, Game.Find("WinsScroll/Wins").transform.childCount);
            Assert.Equal("450", Game.Text("MyTrophies/Score"));
            Assert.Equal("12", Game.Text("MyWins/Score"));
        }
    }

    [Fact]
    public void J12_SettingsAndLanguageAreKeptOnTheDevice_CountryGoesToTheServer()
    {
        using (var game = Menu())
        {
            Open(game, "settingButton", "SettingPanel");
            // The colour is stored as the Color's ToString text, and blue is the starting value.
            Assert.Equal(Color.blue.ToString(), PlayerPrefs.GetString("Color"));
            // Setting the popup's value directly is the same as picking it, and Save then writes
            // red to PlayerPrefs.
            Game.Find("ColorPopup").GetComponent<UIPopupList>().value = "red";
            Game.Type("press SaveSettingsButton");
            Assert.Equal(Color.red.ToString(), PlayerPrefs.GetString("Color"));
            Game.Type("press LanguageButton");
            // A single press of the language button switches the language to Persian, and it is
            // kept in PlayerPrefs.
            Assert.Equal("Persian", PlayerPrefs.GetString("Language"));
            Assert.Equal("Persian", Game.Text("LanguageToggle/Language"));

            Game.Type("press CountryButton");
            Assert.NotNull(Game.Find("CountryPanel"));
            Game.Type("press Germany");
            // The country is set only after the server's reply, then the panel closes and the flag
            // sprite is renamed.
            Assert.True(game.RunUntil(() => User.Instance.country == "Germany"));
            Assert.Equal("Germany", Player(game).Country);
            Assert.Null(Game.Find("CountryPanel"));
            Assert.Equal("Germany", Game.Find("SettingPanel/Country").GetComponent<UISprite>().spriteName);

            // A change the server refuses (404: it does not know the device) closes the loading view.
            ServerManager.Instance.deviceId = "device-unknown";
            Game.Type("press CountryButton");
            Game.Type("press Brazil");
            Assert.NotNull(Game.Find("DialogBox/Loading"));
            Assert.True(game.RunUntil(() => Game.Find("DialogBox/Loading") == null));
            Assert.Equal("Germany", User.Instance.country);
        }
    }

    [Fact]
    public void J15_StickersAreNamedFromTheVersionAnswersCatalogue()
    {
        using (var game = Menu())
        {
            // The sticker catalogue comes from the version answer, which holds four entries, and
            // ids map to names such as 3 to "N3".
            Assert.Equal(4, MainManager.STICKERS.Count);
            Assert.Equal("N3", StickerManager.Instance.GetStickerNameById(3));
            Assert.Equal("N3", StickerManager.Instance.GetNewStickerObject(3u).Id);
            Assert.Equal(new[] { "N1", "N2" }, User.Instance.stickers.Select(s => s.name));
        }
    }
}
