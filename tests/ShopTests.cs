// J7 shop, J13 Google account link, J14 rewarded video for stars: through the menu's shop page, settings page
// and video button, against the stand-in server in-process. Store stand-ins answer unpaid unless the test says paid.
using MainMenuUI;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// Each test builds its own Game. GameConstants.Market is static, so every test that changes it
/// puts GOOGLE_PLAY back, through Done or a finally block; otherwise the market would carry into
/// later tests that share the engine collection, which xUnit runs one after another.
/// </summary>
[Collection("engine")]
public class ShopTests
{
    // Logs in as the seed's "Tester" (2000 stars, 100 medals) on the given market and opens the shop.
    private static Game OpenShop(MarketType market = MarketType.GOOGLE_PLAY, System.Action<JObject> shop = null)
    {
        var game = new Game();
        // The hook edits the seed's shop object before Launch, so the extra offers are already
        // there when the menu starts.
        shop?.Invoke((JObject)game.Server.State.Seed["shop"]);
        // The market is set before Launch so the launch runs on the chosen market.
        GameConstants.Market = market;
        game.Launch();
        // USERSHOP must be loaded before the shop opens, because later assertions index into its
        // offer lists.
        Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && MainManager.USERSHOP != null));
        Game.Type("press shopButton");
        // The first star pack showing 500 marks that the shop panel has filled its packs.
        Assert.True(game.RunUntil(() => Game.Find("ShopPanel") != null && Game.Text("StarPack1/Count") == "500"));
        return game;
    }

    /// <summary>
    /// Gives the server's record of the seeded player, so tests can check that client and server
    /// agree.
    /// </summary>
    private static GameServer.Player Tester(Game game) => game.Server.State.FindByDevice("device-0001");

    private static void Done(Game game)
    {
        // The static market is reset before disposing, so the next test starts on GOOGLE_PLAY.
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
            // StarPack1 adds 500 stars to the starting 2000, giving 2500, and its 10-medal price
            // leaves 90 of 100.
            Assert.True(game.RunUntil(() => Game.Text("TopBar/Stars") == "2500"));
            Assert.Equal(90, User.Instance.medal);

            // The daily offers of /shop/myshop: a card for stars, a free star gift, stars for medals.
            Game.Type("press OfferCard1");
            Game.Type("press OfferBuyButton");
            Assert.True(game.RunUntil(() => MainManager.USERSHOP.shopCards[0].hasPurchased));
            Game.Type("press OfferItem1");
            Assert.True(game.RunUntil(() => MainManager.USERSHOP.myShopItems[0].hasPurchased));
            Game.Type("press OfferItem3");
            Game.Type("press OfferBuyButton");
            Assert.True(game.RunUntil(() => MainManager.USERSHOP.myShopItems[2].hasPurchased));
            // Worked through: 2500 after the pack, minus 100 for the card offer, plus 50 from the
            // free gift, plus 1000 bought with medals.
            Assert.Equal(2500 - 100 + 50 + 1000, User.Instance.star);
            // The medal offer takes 20 more, from 90 to 70, and the next line checks that the
            // server holds the same star count.
            Assert.Equal(70, User.Instance.medal);
            Assert.Equal(User.Instance.star, Tester(game).Star);
            // A bought offer is refused before any request.
            Game.Type("press OfferItem1");
            Assert.Equal("hasBeenPurchasedError", Game.Text("ErrorDialog/Message"));

            Game.Type("press BackPack1");
            Game.Type("press BackPackBuyButton");
            Assert.True(game.RunUntil(() => Game.Find("OpenChestPanel") != null));
            // The backpack costs 15 medals, and opening its chest adds the server's medalReward
            // for chest 2, so the expected total reads that reward rather than fixing it.
            Assert.Equal(70 - 15 + (int)game.Server.State.Chest(2)["medalReward"], Tester(game).Medal);

            // Too few medals: the server's 402 reads as "lowMedal".
            Tester(game).Medal = 5;
            // Stars are captured first so the refused purchase can be shown to leave the server
            // balance untouched.
            int stars = Tester(game).Star;
            Game.Type("press StarPack2");
            Game.Type("press StarBuyButton");
            Assert.True(game.RunUntil(() => Game.Text("Dialog/Message") == "lowMedal"));
            Assert.Equal(stars, Tester(game).Star);
        }
        finally
        {
            Done(game);
        }
    }

    [Fact]
    public void J7_MoreDailyCardsAndStickersThanSlotsStillSetTheOtherOffers()
    {
        // Adds a third daily card and two more stickers to the seed, more than the page has slots
        // for. The assertions below show that the sticker offer and the early-access card still
        // get their prices.
        Game game = OpenShop(shop: s =>
        {
            ((JArray)s["shopCards"]).Add(new JObject { ["ID"] = 3, ["cardId"] = 3, ["number"] = 2, ["price"] = 200 });
            for (int id = 7; id <= 8; id++)
            {
                ((JArray)s["myShopItems"]).Add(new JObject { ["ID"] = id, ["shopItemId"] = 6, ["myShopItemType"] = "Sticker", ["number"] = 1, ["price"] = 5000, ["stickerId"] = 4 });
            }
        });
        try
        {
            Assert.Equal("pw_stickers1", Game.Text("StickerOffer1/Price"));
            Assert.Equal("pw_newarmy", Game.Text("EarlyAccessCard/Price"));
        }
        finally
        {
            Done(game);
        }
    }

    [Fact]
    public void J7_UnpaidStoreAnswerGrantsNothing()
    {
        Game game = OpenShop();
        try
        {
            // No paid answer was queued, so the store answers unpaid and the purchase ends in
            // failBuy.
            Game.Type("press MedalPack1");
            Assert.True(game.RunUntil(() => Game.Text("Dialog/Message") == "failBuy"));
            // The loading box must be closed after the failure, or the menu would stay blocked.
            Assert.Null(Game.Find("Loading"));

            Done(game);
            // The first game is disposed before a second opens on MYKET; the finally then disposes
            // this second one.
            game = OpenShop(MarketType.MYKET);
            Game.Type("press OfferItem4");
            Assert.True(game.RunUntil(() => Game.Text("Dialog/Message") == "failBuy"));
            Assert.False(MainManager.USERSHOP.myShopItems[3].hasPurchased);
            // Server and client both keep the starting 100 medals, so the unpaid answer granted
            // nothing on either side.
            Assert.Equal(100, Tester(game).Medal);
            Assert.Equal(100, User.Instance.medal);
        }
        finally
        {
            Done(game);
        }
    }

    [Fact]
    public void J7_PaidStoreAnswerGrantsWhatTheServerProductSays()
    {
        Game game = OpenShop(MarketType.BAZAAR);
        try
        {
            // The paid answer is queued before the press, so the store reply for this purchase is
            // paid.
            BazaarBridge.TestAnswerPaid("paid:bazaar-1");
            Game.Type("press MedalPack3");
            // MedalPack3 takes medals from 100 to 300 and also grants premium, which must show on
            // the client, on the server and as the top bar's Vip icon.
            Assert.True(game.RunUntil(() => User.Instance.medal == 300));
            Assert.True(User.Instance.is_premium && Tester(game).IsPremium);
            Assert.NotNull(Game.Find("TopBar/Vip"));

            BazaarBridge.TestAnswerPaid("paid:bazaar-2");
            Game.Type("press SpecialOffer");
            Assert.True(game.RunUntil(() => Game.Find("OpenChestPanel") != null));
            // The special offer adds 500 stars on the server to the seed's 2000.
            Assert.Equal(2000 + 500, Tester(game).Star);

            Game.Type("press EarlyAccessCard");
            // Here the paid answer is queued after the card is opened but before NewCardBuyButton,
            // the press that starts this purchase.
            BazaarBridge.TestAnswerPaid("paid:bazaar-3");
            Game.Type("press NewCardBuyButton");
            // Once bought, the early-access card leaves the shop and its card joins the user's
            // cards.
            Assert.True(game.RunUntil(() => Game.Find("EarlyAccessCard") == null));
            Assert.Contains(User.Instance.cards, c => c.card.name == "AntiAircraft");
        }
        finally
        {
            Done(game);
        }
    }

    [Fact]
    public void J7_MyketPurchasesAreConsumedThenGranted()
    {
        Game game = OpenShop(MarketType.MYKET);
        try
        {
            Myket.StoreHandler.TestAnswerPaid("paid:myket-1");
            Game.Type("press OfferItem4");
            Assert.True(game.RunUntil(() => MainManager.USERSHOP.myShopItems[3].hasPurchased));
            // The paid offer adds 100 medals, 100 to 200, and the server must match.
            Assert.Equal(200, User.Instance.medal);
            Assert.Equal(200, Tester(game).Medal);

            Myket.StoreHandler.TestAnswerPaid("paid:myket-2");
            Game.Type("press StickerOffer1");
            // The client sees the sticker first; Assert.Single then checks that the server granted
            // it exactly once.
            Assert.True(game.RunUntil(() => User.Instance.stickers.Exists(t => t.name == "N3")));
            Assert.Single(Tester(game).Stickers, t => t.StickerId == 3);
        }
        finally
        {
            Done(game);
        }
    }

    [Fact]
    public void J7_RedeemCodeGrantsItsStarsOnce_WrongCodeIsRefused()
    {
        Game game = OpenShop();
        try
        {
            Game.Type("type CodeField WELCOME100");
            Game.Type("press ClaimCodeButton");
            // WELCOME100 adds 100 stars to the starting 2000.
            Assert.True(game.RunUntil(() => User.Instance.star == 2100));
            Assert.Equal("You got 100 stars", Game.Text("Dialog/Message"));

            // The same code a second time gets claimCodeError2 and an unknown code gets
            // claimCodeError; the server stays at 2100 through both.
            Game.Type("press ClaimCodeButton");
            Assert.True(game.RunUntil(() => Game.Text("ErrorDialog/Message") == "claimCodeError2"));
            Game.Type("type CodeField NOSUCHCODE");
            Game.Type("press ClaimCodeButton");
            Assert.True(game.RunUntil(() => Game.Text("ErrorDialog/Message") == "claimCodeError"));
            Assert.Equal(2100, Tester(game).Star);
        }
        finally
        {
            Done(game);
        }
    }

    [Fact]
    public void J13_GoogleSignInLinksTheAccountAndReloadsTheMenu()
    {
        // Runs on the default market, so no reset is needed; using disposes the game.
        using (var game = new Game())
        {
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null));
            Game.Type("press settingButton");
            Assert.True(game.RunUntil(() => Game.Text("GoogleButton/Label") == "googleDisconnect"));

            Game.Type("press GoogleButton");
            // Linking reloads the menu: the loading screen appears, then a new first page.
            Assert.True(game.RunUntil(() => Game.Find("FirstLoading") != null));
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null));
            // Both the server record and the client user must hold the linked email.
            Assert.Equal("device-0001@example.test", Tester(game).Email);
            Assert.Equal("device-0001@example.test", User.Instance.email);
            Game.Type("press settingButton");
            Assert.True(game.RunUntil(() => Game.Text("GoogleButton/Label") == "googleConnect"));
        }
    }

    [Fact]
    public void J14_WatchedAdGrantsStars_SkippedAdGrantsNothing()
    {
        using (var game = new Game())
        {
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && Game.Find("TopBar/VideoButton") != null));
            Game.Type("press VideoButton");
            // A watched ad adds 20 stars, 2000 to 2020, and then shows the showAd dialog.
            Assert.True(game.RunUntil(() => User.Instance.star == 2020));
            Assert.Equal("showAd", Game.Text("Dialog/Message"));

            // After the menu reloads, as it does after every match, a watched ad still grants once.
            GameObject firstPage = Game.Find("FirstPage");
            Game.Type("GlobalManager.GoToMenu");
            Assert.True(game.RunUntil(() => firstPage == null && Game.Find("FirstPage") != null && Game.Find("TopBar/VideoButton") != null));
            Game.Type("press VideoButton");
            Assert.True(game.RunUntil(() => User.Instance.star == 2040));
            // Waits on a condition that never holds, so the game runs to the limit and any late
            // second grant reaches the server before the count is checked.
            game.RunUntil(() => false, 1);
            Assert.Equal(2040, Tester(game).Star);

            // The next ad is marked skipped, so this press must only close the loading box and
            // leave stars at 2040.
            Advertisement.TestNextAdSkipped();
            Game.Type("press VideoButton");
            Assert.True(game.RunUntil(() => Game.Find("Loading") == null));
            game.RunUntil(() => false, 1);
            Assert.Equal(2040, Tester(game).Star);
        }
    }

    [Fact]
    public void J14_TapsellAdOnOtherMarketsGrantsStarsOnce()
    {
        // The market is set before the Game is built, so launch takes the MYKET video path; the
        // inner finally resets it.
        GameConstants.Market = MarketType.MYKET;
        using (var game = new Game())
        {
            try
            {
                game.Launch();
                Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && Game.Find("TopBar/VideoButton") != null));
                Game.Type("press VideoButton");
                // The watched ad reports one result: the loading box waits for the grant.
                Assert.NotNull(Game.Find("Loading"));
                Assert.True(game.RunUntil(() => User.Instance.star == 2020));
                game.RunUntil(() => false, 1);
                Assert.Equal(2020, Tester(game).Star);

                // A skipped ad on this path grants nothing, so the server stays at 2020.
                TapsellPlusSDK.TapsellPlus.TestNextAdSkipped();
                Game.Type("press VideoButton");
                game.RunUntil(() => false, 1);
                Assert.Equal(2020, Tester(game).Star);
            }
            finally
            {
                GameConstants.Market = MarketType.GOOGLE_PLAY;
            }
        }
    }
}
