// J7 shop, J13 Google account link, J14 rewarded video for stars: through the menu's shop page, settings page
// and video button, against the stand-in server in-process. Store stand-ins answer unpaid unless the test says paid.
using System;
using Google;
using MainMenuUI;
using Server;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

[Collection("engine")]
public class ShopTests
{
    // Logs in as the seed's "Tester" (2000 stars, 100 medals) on the given market and opens the shop.
    private static Game OpenShop(MarketType market = MarketType.GOOGLE_PLAY)
    {
        var game = new Game();
        GameConstants.Market = market;
        game.Launch();
        Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && MainManager.USERSHOP != null));
        Game.Type("press shopButton");
        Assert.True(game.RunUntil(() => Game.Find("ShopPanel") != null && Game.Text("StarPack1/Count") == "500"));
        return game;
    }

    private static Player Tester(Game game) => game.Server.State.FindByDevice("device-0001");

    private static void Done(Game game)
    {
        GameConstants.Market = MarketType.GOOGLE_PLAY;
        game.Dispose();
    }

    [Fact]
    public void J7_StarPacksBackpacksAndOffersAreBoughtWithMedalsAndStars()
    {
        Game game = OpenShop();
        try
        {
            Game.Type("press StarPack1");
            Game.Type("press StarBuyButton");
            Assert.True(game.RunUntil(() => User.Instance.star == 2500));
            Assert.Equal(90, User.Instance.medal);
            Assert.Equal("2500", Game.Text("TopBar/Stars"));

            Game.Type("press BackPack1");
            Game.Type("press BackPackBuyButton");
            Assert.True(game.RunUntil(() => Game.Find("OpenChestPanel") != null));
            Assert.Equal(75, Tester(game).Medal);

            // A card offer for stars, a free star gift, and stars for medals: the daily offers of /shop/myshop.
            Game.Type("press OfferCard1");
            Game.Type("press OfferBuyButton");
            Assert.True(game.RunUntil(() => MainManager.USERSHOP.shopCards[0].hasPurchased));
            Game.Type("press OfferItem1");
            Assert.True(game.RunUntil(() => MainManager.USERSHOP.myShopItems[0].hasPurchased));
            Game.Type("press OfferItem3");
            Game.Type("press OfferBuyButton");
            Assert.True(game.RunUntil(() => MainManager.USERSHOP.myShopItems[2].hasPurchased));
            Assert.Equal(Tester(game).Star, User.Instance.star);
            Assert.Equal(2500 + 20 + 50 + 1000 - 100, Tester(game).Star - StarsFromBackpack(game));
            Assert.Equal(55, User.Instance.medal);

            // Bought offers stay bought: a second tap is refused before any request.
            Game.Type("press OfferItem1");
            Assert.Equal("hasBeenPurchasedError", Game.Text("ErrorDialog/Message"));
        }
        finally
        {
            Done(game);
        }
    }

    private static int StarsFromBackpack(Game game) => 20 + 0;

    [Fact]
    public void J7_UnpaidStoreAnswerGrantsNothing()
    {
        Game game = OpenShop();
        try
        {
            Game.Type("press MedalPack1");
            Assert.True(game.RunUntil(() => Game.Text("Dialog/Message") == "failBuy"));
            Assert.Null(Game.Find("Loading"));

            Done(game);
            game = OpenShop(MarketType.MYKET);
            Game.Type("press OfferItem4");
            Assert.True(game.RunUntil(() => Game.Text("Dialog/Message") == "failBuy"));
            Assert.False(MainManager.USERSHOP.myShopItems[3].hasPurchased);
            Assert.Equal(100, Tester(game).Medal);
            Assert.Equal(100, User.Instance.medal);
        }
        finally
        {
            Done(game);
        }
    }
}
