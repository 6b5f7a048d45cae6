// The shop page's contents (its three tabs and their sections: medal packs, star packs, backpacks, the daily
// offers, stickers, the early-access card; the code field and the confirm panels), the Google button of the
// settings page, and the sticker prefabs the match's StickerManager hands out (the shop's sticker offers show
// them), and what a purchase's gain shows in the top bar (the particles, the counters' animations).
using MainMenuUI;
using UnityEngine;

namespace Example.Scenes
{
    public static class ShopObjects
    {
        // Fills the menu's ShopPanel and SettingPanel (built hidden under the menu) once the match objects exist.
        public static void Create(GameObject ui)
        {
            // Child searches the whole subtree under ui, depth first, and returns the first object
            // named ShopPanel; if there is none it returns null, and the GetComponent on the next
            // line then throws.
            GameObject shopPage = Child(ui.transform, "ShopPanel");
            ShopManager shop = shopPage.GetComponent<ShopManager>();
            // The detail panels below are built under this parent rather than under the shop page,
            // so they are siblings of the page and show or hide apart from it.
            GameObject menu = shopPage.transform.parent.gameObject;
            // The close buttons of the detail panels call this MainManager's CloseGo, so it must
            // be found before they are built.
            MainManager main = Child(menu.transform, "MainManager").GetComponent<MainManager>();

            // The tabs (TabManager pairs tab and panel by index; ShopManager.SetTab picks one): 0 the daily offers,
            // stickers and the early-access card, 1 the medals (lowMedalQ's Yes and the inbox's "shop1"), 2 the star
            // packs and backpacks bought with medals. Nothing selects one when the page opens: all sections show.
            TabManager tabManager = shopPage.GetComponent<TabManager>();
            GameObject offersSection = Build.Panel("OffersSection", shopPage, true);
            GameObject medalsSection = Build.Panel("MedalsSection", shopPage, true);
            GameObject starsSection = Build.Panel("StarsSection", shopPage, true);
            // The order of this array must match the tab order on the next line, because each tab
            // shows the panel at its own index: OffersTab with offersSection, and so on.
            Build.Set(tabManager, "_panels", new[] { offersSection, medalsSection, starsSection });
            Build.Set(tabManager, "_tabs", new[]
            {
                Tab(shopPage, tabManager, "OffersTab"), Tab(shopPage, tabManager, "MedalsTab"), Tab(shopPage, tabManager, "StarsTab"),
            });
            // The shop gets the same TabManager the tabs were wired to, which lets
            // ShopManager.SetTab select a tab by index.
            Build.Set(shop, "_tabManager", tabManager);

            // Packs builds MedalPack1 to MedalPack3 here, and two each of StarPack and BackPack
            // below; the star and backpack rows both sit in the stars section.
            Build.Set(shop, "_medalObjectsParent", Packs(medalsSection, "MedalPacks", "MedalPack", 3));
            Build.Set(shop, "_starObjectsParent", Packs(starsSection, "StarPacks", "StarPack", 2));
            Build.Set(shop, "_backPackObjectsParent", Packs(starsSection, "BackPacks", "BackPack", 2));
            Build.Set(shop, "vipGo", Build.Obj("VipPack", medalsSection));
            // Build.Button both creates the button and adds RecoveryPurchase as its click handler;
            // the shop keeps only the button's GameObject.
            Build.Set(shop, "recoveryShop", Build.Button("RecoveryButton", medalsSection, shop.RecoveryPurchase).gameObject);
            Build.Set(shop, "_inputField", Build.Obj("CodeField", shopPage, typeof(UIInput)).GetComponent<UIInput>());
            // The code field and its claim button are children of the shop page itself, outside
            // every section, so they show whichever tab is selected.
            Build.Button("ClaimCodeButton", shopPage, shop.ClaimCode);

            GameObject offers = Build.Obj("Offers", offersSection);
            // Each card goes through Offer first, which gives it the Cost, UnBought and Bought
            // objects, and then through OfferCard for its own labels.
            Build.Set(shop, "_offerCards", new OfferShop[] { OfferCard(offers, "OfferCard1"), OfferCard(offers, "OfferCard2") });
            // Five entries: four currency offers at indices 0 to 3, then the special offer at
            // index 4.
            Build.Set(shop, "_offerItems", new OfferShop[]
            {
                Offer<OfferShopCurrency>(offers, "OfferItem1"), Offer<OfferShopCurrency>(offers, "OfferItem2"),
                Offer<OfferShopCurrency>(offers, "OfferItem3"), Offer<OfferShopCurrency>(offers, "OfferItem4"),
                SpecialOffer(offers, "SpecialOffer"),
            });
            // The two sticker offers are not put in any array, so the shop reaches them only
            // through this parent object.
            GameObject stickers = Build.Obj("StickerOffers", offersSection);
            Offer<OfferShopCurrency>(stickers, "StickerOffer1");
            Offer<OfferShopCurrency>(stickers, "StickerOffer2");
            Build.Set(shop, "_stickerObjectsParent", stickers);

            // The early-access card sits in a Grid under a UIScrollView object.
            GameObject grid = Build.Obj("Grid", Build.Obj("EarlyAccess", offersSection, typeof(UIScrollView)));
            OfferShopNewCard early = Build.Obj("EarlyAccessCard", grid, typeof(OfferShopNewCard)).GetComponent<OfferShopNewCard>();
            Build.Set(early, "_priceLabel", Build.Label("Price", early.gameObject));
            Build.Set(early, "_picTexture", Build.Obj("Picture", early.gameObject, typeof(UITexture)).GetComponent<UITexture>());
            CostObjects(early, early.gameObject);
            // The panel is created hidden (false) and shows only when something activates it; its
            // close button hides it again through MainManager.CloseGo.
            GameObject newCard = Build.Panel("NewCardPanel", menu, false, typeof(ShopNewCardPanel));
            ShopNewCardPanel newCardPanel = newCard.GetComponent<ShopNewCardPanel>();
            Build.Set(newCardPanel, "_picTexture", Build.Obj("Picture", newCard, typeof(UITexture)).GetComponent<UITexture>());
            Build.Set(newCardPanel, "_nameLabel", Build.Label("Name", newCard));
            Build.Set(newCardPanel, "_priceLabel", Build.Label("Price", newCard));
            Build.Set(newCardPanel, "_videoPlayer", Build.Obj("Video", newCard, typeof(UnityEngine.Video.VideoPlayer)).GetComponent<UnityEngine.Video.VideoPlayer>());
            // No click handler is passed, so this button does nothing until ShopNewCardPanel,
            // which receives it in _purchaseButton, wires one.
            Build.Set(newCardPanel, "_purchaseButton", Build.Button("NewCardBuyButton", newCard));
            Build.Button("CloseButton", newCard, () => main.CloseGo(newCard));
            // Linking the card to its panel lets the card open it.
            Build.Set(early, "_newCardPanel", newCardPanel);
            Build.Set(shop, "_earlyAccesCard", early);

            // The star, chest and offer panels follow the same pattern as NewCardPanel: built
            // hidden under the menu, with a buy button that has no handler here and a close button
            // that calls CloseGo.
            GameObject starPanel = Build.Panel("ShopStarPanel", menu, false, typeof(ShopStarPanel));
            ShopStarPanel star = starPanel.GetComponent<ShopStarPanel>();
            Build.Set(star, "_picSprite", Build.Obj("Picture", starPanel, typeof(UISprite)).GetComponent<UISprite>());
            Build.Set(star, "_costLabel", Build.Label("Cost", starPanel));
            Build.Set(star, "_amountLabel", Build.Label("Amount", starPanel));
            Build.Set(star, "_button", Build.Button("StarBuyButton", starPanel));
            Build.Button("CloseButton", starPanel, () => main.CloseGo(starPanel));
            Build.Set(shop, "_starPanel", star);

            GameObject chestPanel = Build.Panel("ShopChestPanel", menu, false, typeof(ShopChestPanel));
            ShopChestPanel chest = chestPanel.GetComponent<ShopChestPanel>();
            Build.Set(chest, "_picSprite", Build.Obj("Picture", chestPanel, typeof(UISprite)).GetComponent<UISprite>());
            Build.Set(chest, "_description1", Build.Label("Description1", chestPanel));
            Build.Set(chest, "_description2", Build.Label("Description2", chestPanel));
            Build.Set(chest, "_description3", Build.Label("Description3", chestPanel));
            Build.Set(chest, "_cost", Build.Label("Cost", chestPanel));
            Build.Set(chest, "_button", Build.Button("BackPackBuyButton", chestPanel));
            Build.Button("CloseButton", chestPanel, () => main.CloseGo(chestPanel));
            Build.Set(shop, "_chestPanel", chest);

            GameObject offerPanel = Build.Panel("ShopOfferPanel", menu, false, typeof(ShopOfferPanel));
            ShopOfferPanel offer = offerPanel.GetComponent<ShopOfferPanel>();
            Build.Set(offer, "_costLabel", Build.Label("Cost", offerPanel));
            Build.Set(offer, "_button", Build.Button("OfferBuyButton", offerPanel));
            Build.Button("CloseButton", offerPanel, () => main.CloseGo(offerPanel));
            Build.Set(offer, "_objectParent", Build.Obj("Offer", offerPanel));
            Build.Set(shop, "_offerPanel", offer);

            // The currency gain particles a purchase picks by index (ShopObject's, 18 for a claimed code).
            GameObject particles = Build.Obj("ShopParticles", menu, typeof(ParticleManager));
            // Twenty systems, indices 0 to 19, so any index a purchase passes, such as 18 for a
            // claimed code, must stay below 20.
            var systems = new ParticleSystem[20];
            for (int i = 0; i < systems.Length; i++)
            {
                systems[i] = Build.Obj("Particle" + i, particles, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                // Each system starts inactive.
                systems[i].gameObject.SetActive(false);
            }
            Build.Set(particles.GetComponent<ParticleManager>(), "_particles", systems);
            // The MainManager found here is the same one found at the top of this method, which
            // now gets the particle manager.
            Build.Set(Child(menu.transform, "MainManager").GetComponent<MainManager>(), "_particleManager", particles.GetComponent<ParticleManager>());

            // The top bar's counters that a gain animates.
            GameObject top = Child(menu.transform, "TopBar");
            // Animation objects are paired with labels by name: StarsAnimation drives the Stars
            // label, and MedalsAnimation drives Medals.
            foreach (string currency in new[] { "Stars", "Medals" })
            {
                Build.Set(Child(top.transform, currency + "Animation").GetComponent<CurrencyAnimation>(), "_currencyLabel", Child(top.transform, currency).GetComponent<UILabel>());
            }
            // The war-chest counter is the Count label under the menu's WarChest object, not a
            // label in the top bar.
            Build.Set(Child(top.transform, "WarChestsAnimation").GetComponent<CurrencyAnimation>(), "_currencyLabel",
                Child(Child(menu.transform, "WarChest").transform, "Count").GetComponent<UILabel>());

            GameObject settings = Child(ui.transform, "SettingPanel");
            GoogleManager google = settings.GetComponent<GoogleManager>();
            GoogleButton googleButton = Build.Obj("GoogleButton", settings, typeof(GoogleButton), typeof(UIButton)).GetComponent<GoogleButton>();
            // A tap on the Google button runs GoogleManager.OnSignIn.
            EventDelegate.Add(googleButton.GetComponent<UIButton>().onClick, google.OnSignIn);
            Build.Set(googleButton, "_label", Build.Label("Label", googleButton.gameObject));
            Build.Set(googleButton, "_sprite", Build.Obj("Sprite", googleButton.gameObject, typeof(UISprite)).GetComponent<UISprite>());
            Build.Set(google, "_googleButton", googleButton);

            // The true argument also searches inactive objects, which is needed because the menu's
            // panels are built hidden.
            StickerManager stickerManager = ui.GetComponentInChildren<StickerManager>(true);
            var prefabs = new NewStickerObject[4];
            for (int i = 0; i < prefabs.Length; i++)
            {
                // id is declared inside the loop, so each prefab's callback captures its own
                // value: with i = 0 it gets "N1" and the prefab is "StickerN1", up to "N4".
                string id = "N" + (i + 1);
                prefabs[i] = Host.Prefab("Sticker" + id, go =>
                {
                    go.AddComponent<Animator>();
                    Build.Set(go.AddComponent<NewStickerObject>(), "_id", id);
                }).GetComponent<NewStickerObject>();
            }
            Build.Set(stickerManager, "_newStickerPrefabs", prefabs);
        }

        /// <summary>
        /// A depth-first search: each child's name is checked before its own subtree is searched,
        /// so the first match in child order wins, even over an object of the same name that sits
        /// less deep in a later branch.
        /// </summary>
        private static GameObject Child(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform t = parent.GetChild(i);
                // A child that does not match is searched in turn, and the search stops at the
                // first non-null result.
                GameObject found = t.name == name ? t.gameObject : Child(t, name);
                if (found != null)
                {
                    return found;
                }
            }
            // The caller gets null when no object under parent has the name.
            return null;
        }

        // A tab of the shop page: its button selects it (its panel shows, the others hide); its back sprite turns
        // yellow while it is selected.
        private static TabObject Tab(GameObject page, TabManager tabManager, string name)
        {
            TabObject tab = Build.Button(name, page).gameObject.AddComponent<TabObject>();
            // The lambda captures this tab, so a click selects exactly the tab that was clicked.
            EventDelegate.Add(tab.GetComponent<UIButton>().onClick, () => tabManager.SelectTab(tab));
            Build.Set(tab, "backSprite", Build.Obj("BackSprite", tab.gameObject, typeof(UISprite)).GetComponent<UISprite>());
            return tab;
        }

        // A row of shop packs: each a ShopObject whose tap (its own UIButton) runs what ShopManager set.
        private static GameObject Packs(GameObject page, string name, string pack, int count)
        {
            GameObject parent = Build.Obj(name, page);
            // Numbering starts at 1, and the sprite gets the same name as the object: pack
            // "MedalPack" with count 3 gives MedalPack1, MedalPack2 and MedalPack3.
            for (int i = 1; i <= count; i++)
            {
                GameObject go = Build.Obj(pack + i, parent, typeof(ShopObject), typeof(UIButton));
                ShopObject shopObject = go.GetComponent<ShopObject>();
                Build.Set(shopObject, "starCountLabel", Build.Label("Count", go));
                Build.Set(shopObject, "costLabel", Build.Label("Cost", go));
                // The ShopObject's button is the UIButton on its own GameObject, so a tap on
                // anywhere in the pack reaches what ShopManager sets.
                Build.Set(shopObject, "button", go.GetComponent<UIButton>());
                UISprite sprite = Build.Obj("Picture", go, typeof(UISprite)).GetComponent<UISprite>();
                sprite.spriteName = pack + i;
                Build.Set(shopObject, "_sprite", sprite);
            }
            return parent;
        }

        // An offer of the shop: a tap sends OnClick to its script; its cost shows unbought or bought.
        private static T Offer<T>(GameObject parent, string name) where T : OfferShop
        {
            T offer = Build.Obj(name, parent, typeof(T)).GetComponent<T>();
            // Every offer type gets the Cost object with its UnBought and Bought children,
            // whatever T is.
            CostObjects(offer, offer.gameObject);
            // The check is made on the runtime object, so any T that derives from
            // OfferShopCurrency also gets the amount and price labels and the sticker place.
            if (offer is OfferShopCurrency)
            {
                Build.Set(offer, "_amountLabel", Build.Label("Amount", offer.gameObject));
                Build.Set(offer, "_priceLabel", Build.Label("Price", offer.gameObject));
                Build.Set(offer, "_stickerPlace", Build.Obj("StickerPlace", offer.gameObject));
            }
            return offer;
        }

        private static OfferShop OfferCard(GameObject parent, string name)
        {
            OfferShopCard card = Offer<OfferShopCard>(parent, name);
            Build.Set(card, "_cardNumberLabel", Build.Label("Count", card.gameObject));
            // This card's _costLabel is an object named Price, unlike the packs, whose cost object
            // is named Cost.
            Build.Set(card, "_costLabel", Build.Label("Price", card.gameObject));
            Build.Set(card, "_picTexture", Build.Obj("Picture", card.gameObject, typeof(UITexture)).GetComponent<UITexture>());
            Build.Set(card, "_newCardGo", Build.Obj("NewArmy", card.gameObject));
            return card;
        }

        private static OfferShop SpecialOffer(GameObject parent, string name)
        {
            OfferSpecialShop special = Offer<OfferSpecialShop>(parent, name);
            Build.Set(special, "_starAmountLabel", Build.Label("Stars", special.gameObject));
            Build.Set(special, "_priceLabel", Build.Label("Price", special.gameObject));
            var textures = new UITexture[3];
            var counts = new UILabel[3];
            // textures[i] and counts[i] share an index: each Count label is a child of its own
            // Army texture, named Army1 to Army3.
            for (int i = 0; i < 3; i++)
            {
                textures[i] = Build.Obj("Army" + (i + 1), special.gameObject, typeof(UITexture)).GetComponent<UITexture>();
                counts[i] = Build.Label("Count", textures[i].gameObject);
            }
            Build.Set(special, "_textures", textures);
            Build.Set(special, "_armyCount", counts);
            Build.Set(special, "_particle", Build.Obj("Particle", special.gameObject));
            return special;
        }

        /// <summary>
        /// The shop's detail panels are not built here; only the offers and the early-access card
        /// get these cost objects.
        /// </summary>
        private static void CostObjects(OfferShop offer, GameObject go)
        {
            GameObject cost = Build.Obj("Cost", go);
            Build.Set(offer, "_unBoughtGo", Build.Obj("UnBought", cost));
            Build.Set(offer, "_boughtGo", Build.Obj("Bought", cost));
        }
    }
}
