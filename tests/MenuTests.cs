// J4-J6, J8-J12, J15: the menu's jobs over the REST server, through the example's menu scene (its pages and
// buttons) and the stand-in server in-process.
using System.Linq;
using System.Reflection;
using MainMenuUI;
using Newtonsoft.Json;
using Server;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class MenuTests
{
    // Logs in the seed's "Tester" (2000 stars, 100 medals, 12 wins, tutorial done) and waits for the first page.
    private static Game Menu(string device = "device-0001")
    {
        var game = new Game();
        Debug.logged += l => System.IO.File.AppendAllText("/tmp/menu-log.txt", l + "\n");
        game.Launch(device);
        Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && MainManager.USERSHOP != null));
        return game;
    }

    private static GameServer.Player Player(Game game, string device = "device-0001") => game.Server.State.FindByDevice(device);

    // Opens a page from its first-page button and waits until it shows.
    private static void Open(Game game, string button, string page)
    {
        Game.Type("press " + button);
        Assert.True(game.RunUntil(() => Game.Find(page) != null));
        Host.RunFrames(2);
    }

    private static bool Dialog(string text) => Game.Text("Dialog/Message") == text || Game.Text("ErrorDialog/Message") == text;

    // What NGUI sends while a finger drags the object by (dx, dy) in its parent's units.
    private static void Drag(GameObject go, float dx, float dy)
    {
        foreach (var script in go.GetComponents<UIDragDropItem>())
        {
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            typeof(UIDragDropItem).GetMethod("OnDragStart", any).Invoke(script, null);
            script.GetType().GetMethod("OnDrag", any).Invoke(script, new object[] { new Vector2(dx, dy) });
            script.GetType().GetMethod("OnDragEnd", any).Invoke(script, null);
        }
    }

    private static Deck Cell(System.Collections.Generic.IEnumerable<Deck> deck, uint card) => deck.First(d => d.user_card_id == card);

    [Fact]
    public void J4_DraggedCardsFollowTheGridAndSaveSendsTheDeck()
    {
        using (var game = Menu())
        {
            Open(game, "strategyButton", "StrategyPanel");
            UserCard first = Game.Find("Slot1").GetComponent<ArmyStrategyObject>().Card;
            UserCard second = Game.Find("Slot2").GetComponent<ArmyStrategyObject>().Card;
            // Slot 1 (1,1) to the empty cell (3,3); slot 2 (1,2) onto (1,1)... no: onto slot 3's cell (1,3), which swaps.
            Drag(Game.Find("Slot1"), 2, 2);
            Drag(Game.Find("Slot2"), 0, 1);
            Game.Type("press SaveButton");
            Assert.True(game.RunUntil(() => Player(game).Grids.Any(g => g.UserCardId == first.ID && g.X == 3 && g.Y == 3)));
            Assert.Contains(Player(game).Grids, g => g.UserCardId == second.ID && g.X == 1 && g.Y == 3);
            UserCard third = Game.Find("Slot3").GetComponent<ArmyStrategyObject>().Card;
            Assert.Contains(Player(game).Grids, g => g.UserCardId == third.ID && g.X == 1 && g.Y == 2);

            // The second tab keeps its own layout on this device only.
            Game.Type("press Tab2");
            Assert.True(game.RunUntil(() => PlayerPrefs.HasKey("deck")));
            Drag(Game.Find("Slot1"), -2, -2);
            Game.Type("press SaveButton");
            Assert.Equal(1, Cell(JsonConvert.DeserializeObject<Deck[]>(PlayerPrefs.GetString("deck")), first.ID).x);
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

            Player(game).Star = 2000;
            Game.Type("press Copies/CopyRow(Clone)/UpgradeButton");
            Game.Type("press UpgradeCardButton");
            Assert.True(game.RunUntil(() => Game.Find("UpgradeCardPanel") != null));
            // Degree 2 -> 3 costs upgrade_prices[1] = 150 stars and upgradeNumber[1] = 4 of the 5 cards.
            soldier = User.Instance.cards.First(c => c.card.name == "SimpleSoldier");
            Assert.Equal(3, soldier.degree);
            Assert.Equal(1, soldier.number);
            Assert.Equal(1850, User.Instance.star);
            Assert.Equal("1850", Game.Text("TopBar/Stars"));
            Assert.Equal(1850, Player(game).Star);
            Assert.Equal(3, Player(game).Cards.First(c => c.ID == soldier.ID).Degree);
        }
    }
}
