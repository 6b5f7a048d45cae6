// Stand-in game server: the REST paths of Server/ServerManager.cs, each answer computed from the request and GameState.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class RestApi
    {
        // A status code and an optional JSON body.
        public struct Reply
        {
            public int Status;
            public JToken Body;

            public Reply(int status, JToken body = null)
            {
                Status = status;
                Body = body;
            }

            public static implicit operator Reply(int status) => new Reply(status);

            public static implicit operator Reply(JObject body) => new Reply(200, body);
        }

        public static void Map(WebApplication app, GameState s)
        {
            // Catalogues and version: no AUTHORIZATION header.
            Open(app, s, "GET", "/version", (d, b) => new JObject
            {
                ["version"] = s.Version,
                ["serverDownMessage"] = s.ServerDownMessage?.DeepClone(),
                ["allStickers"] = s.Seed["stickers"].DeepClone(),
            });
            Open(app, s, "GET", "/card", (d, b) => new Reply(200, s.Seed["cards"].DeepClone()));
            Open(app, s, "GET", "/achievement", (d, b) => new Reply(200, s.Seed["achievements"].DeepClone()));
            Open(app, s, "GET", "/scenario", (d, b) => new Reply(200, s.Seed["scenarios"].DeepClone()));
            Open(app, s, "GET", "/shop/product", (d, b) => new Reply(200, s.Seed["products"].DeepClone()));
            Open(app, s, "POST", "/user", (d, b) => Register(s, b));

            // The AUTHORIZATION header (the device id) names the player.
            Auth(app, s, "GET", "/user", (p, b) => s.UserView(p));
            Auth(app, s, "GET", "/tour", (p, b) =>
            {
                var tour = CurrentTour(s);
                return tour == null ? 500 : new JObject { ["tour"] = tour.DeepClone() };
            });
            Auth(app, s, "PUT", "/user/deck", (p, b) => ChangeDeck(p, b));
            Auth(app, s, "GET", "/user/achievement", (p, b) => new Reply(200, s.AchievementsView(p)));
            Auth(app, s, "PUT", "/user/achievement", (p, b) => UpdateAchievement(p, b));
            Auth(app, s, "POST", "/user/achievement/claim", (p, b) => ClaimAchievement(s, p, b));
            Auth(app, s, "POST", "/user/card", (p, b) => BuyCard(s, p, b));
            Auth(app, s, "PUT", "/user/card", (p, b) => UpgradeCard(s, p, b));
            Auth(app, s, "POST", "/user/tut", (p, b) =>
            {
                p.Tut = (int?)b["tut"] ?? p.Tut;
                return 200;
            });
            Auth(app, s, "POST", "/user/country", (p, b) =>
            {
                var country = (string)b["country"];
                if (string.IsNullOrEmpty(country))
                {
                    return 404;
                }
                p.Country = country;
                return 200;
            });
            Auth(app, s, "POST", "/user/code", (p, b) => ClaimCode(s, p, b));
            Auth(app, s, "POST", "/user/google", (p, b) => GoogleLink(s, p, b));
            Auth(app, s, "POST", "/user/video/main", (p, b) => Video(s, p, "videoMainStar"));
            Auth(app, s, "POST", "/user/video/match", (p, b) => Video(s, p, "videoMatchStar"));
            Open(app, s, "POST", "/user/load", (d, b) => LoadUser(s, d, b));

            Auth(app, s, "POST", "/chest/unlock", (p, b) => UnlockChest(s, p, b));
            Auth(app, s, "POST", "/chest/open", (p, b) => OpenChest(s, p, b));
            Auth(app, s, "POST", "/chest/free", (p, b) => FreeChest(s, p));
            Auth(app, s, "POST", "/chest/war", (p, b) => WarChest(s, p));
            Auth(app, s, "POST", "/chest/video", (p, b) => VideoChest(s, p, b));

            Auth(app, s, "GET", "/shop/myshop", (p, b) => new JObject { ["shop"] = s.ShopView(p) });
            Auth(app, s, "POST", "/shop/myshop/purchase", (p, b) => PurchaseMyShop(s, p, b));
            Auth(app, s, "POST", "/shop/purchase", (p, b) => Purchase(s, p, b));

            Auth(app, s, "GET", "/message/all", (p, b) => new JObject { ["messages"] = new JArray(Messages(s).Select(m => MessageView(p, m))) });
            Auth(app, s, "POST", "/message/seen", (p, b) => SeenMessage(s, p, b));
            Auth(app, s, "POST", "/message/claim", (p, b) => ClaimMessage(s, p, b));

            Auth(app, s, "GET", "/entertour", (p, b) => EnterTour(s, p));
            Auth(app, s, "GET", "/leaderboard/trophy", (p, b) => s.Leaderboard(p, x => x.Trophy));
            Auth(app, s, "GET", "/leaderboard/wins", (p, b) => s.Leaderboard(p, x => x.Wins));
        }

        private static void Open(WebApplication app, GameState s, string verb, string path, Func<string, JObject, Reply> handler)
        {
            app.MapMethods(path, new[] { verb }, (HttpContext ctx) => Handle(ctx, s, (device, body) => handler(device, body as JObject ?? new JObject())));
        }

        // Paths that need a registered player: 401 without the header, 404 for an unknown device.
        private static void Auth(WebApplication app, GameState s, string verb, string path, Func<Player, JToken, Reply> handler)
        {
            app.MapMethods(path, new[] { verb }, (HttpContext ctx) => Handle(ctx, s, (device, body) =>
            {
                if (string.IsNullOrEmpty(device))
                {
                    return 401;
                }
                var player = s.FindByDevice(device);
                return player == null ? 404 : handler(player, body);
            }));
        }

        private static async Task Handle(HttpContext ctx, GameState s, Func<string, JToken, Reply> handler)
        {
            string text;
            using (var reader = new StreamReader(ctx.Request.Body))
            {
                text = await reader.ReadToEndAsync();
            }
            JToken body;
            try
            {
                body = string.IsNullOrWhiteSpace(text) ? new JObject() : JToken.Parse(text);
            }
            catch (JsonReaderException)
            {
                // A body that is not JSON (form text) carries no fields.
                body = new JObject();
            }
            Reply reply;
            lock (s.Sync)
            {
                reply = handler(ctx.Request.Headers["AUTHORIZATION"].ToString(), body);
            }
            ctx.Response.StatusCode = reply.Status;
            if (reply.Body != null)
            {
                ctx.Response.ContentType = "application/json";
                await ctx.Response.WriteAsync(reply.Body.ToString(Formatting.None));
            }
        }

        private static Reply Register(GameState s, JObject b)
        {
            var device = (string)b["device_id"];
            var name = (string)b["name"];
            if (string.IsNullOrEmpty(device) || string.IsNullOrWhiteSpace(name))
            {
                return 400;
            }
            if (s.FindByDevice(device) != null)
            {
                return 409;
            }
            var player = s.CreatePlayer((JObject)s.Seed["newUser"], name.Trim());
            player.MarketType = b["marketType"]?.Type == JTokenType.Integer ? (int)b["marketType"] : 0;
            s.BindDevice(device, player);
            return new Reply(201, new JObject { ["ID"] = player.ID });
        }

        private static Reply ChangeDeck(Player p, JToken b)
        {
            if (!(b is JArray slots) || slots.Count == 0)
            {
                return 400;
            }
            var deck = slots.Select(t => new Player.DeckSlot { UserCardId = (uint)t["user_card_id"], X = (int)t["x"], Y = (int)t["y"] }).ToList();
            bool owned = deck.All(d => p.Cards.Any(c => c.ID == d.UserCardId));
            bool distinct = deck.Select(d => d.UserCardId).Distinct().Count() == deck.Count && deck.Select(d => (d.X, d.Y)).Distinct().Count() == deck.Count;
            if (!owned || !distinct || deck.Any(d => d.X < 1 || d.Y < 1))
            {
                return 400;
            }
            p.Grids = deck;
            return 204;
        }

        private static Reply UpdateAchievement(Player p, JToken b)
        {
            var key = (string)b["key"];
            if (key == null || !p.Achievements.TryGetValue(key, out var progress))
            {
                return 404;
            }
            progress.Value = Math.Max(progress.Value, (int?)b["value"] ?? 0);
            return new JObject { ["key"] = key, ["value"] = progress.Value };
        }

        private static Reply ClaimAchievement(GameState s, Player p, JToken b)
        {
            var key = (string)b["key"];
            var achievement = s.Find("achievements", "key", key);
            if (achievement == null)
            {
                return 404;
            }
            var progress = p.Achievements[key];
            if (progress.Claimed || progress.Value < (int)achievement["value"])
            {
                return 422;
            }
            progress.Claimed = true;
            p.Star += (int)achievement["star"];
            return new JObject { ["has_claimed"] = true, ["star"] = p.Star };
        }

        private static Reply BuyCard(GameState s, Player p, JToken b)
        {
            var card = s.Card((uint?)b["card_id"] ?? 0);
            if (card == null)
            {
                return 404;
            }
            if (p.Cards.Count(c => c.CardId == (uint)card["ID"]) >= (int)card["limit_number"])
            {
                return 412;
            }
            if (p.Star < (int)card["price"])
            {
                return 402;
            }
            p.Star -= (int)card["price"];
            p.Cards.Add(new Player.OwnedCard { ID = (uint)s.NewId(), CardId = (uint)card["ID"], Number = p.Cards.FirstOrDefault(c => c.CardId == (uint)card["ID"])?.Number ?? 0 });
            return new Reply(201, new JObject { ["star"] = p.Star });
        }

        // Costs upgrade_prices[degree-1] stars and upgradeNumber[degree-1] cards (the count every copy shares).
        private static Reply UpgradeCard(GameState s, Player p, JToken b)
        {
            var owned = p.Cards.FirstOrDefault(c => c.ID == ((uint?)b["user_card_id"] ?? 0));
            if (owned == null)
            {
                return 404;
            }
            var card = s.Card(owned.CardId);
            if (owned.Degree >= (int)card["max_degree"])
            {
                return 412;
            }
            int price = (int)card["upgrade_prices"].First(u => (int)u["degree"] == owned.Degree)["price"];
            int need = (int)card["upgradeNumber"][owned.Degree - 1];
            if (p.Star < price)
            {
                return 402;
            }
            if (owned.Number < need)
            {
                return 412;
            }
            p.Star -= price;
            owned.Degree++;
            foreach (var c in p.Cards.Where(c => c.CardId == owned.CardId))
            {
                c.Number -= need;
            }
            return new JObject { ["star"] = p.Star, ["degree"] = owned.Degree, ["number"] = owned.Number };
        }

        // A wrong code is refused (403, the client's "claimCodeError"); one this player used before is 404 ("claimCodeError2").
        private static Reply ClaimCode(GameState s, Player p, JToken b)
        {
            var code = s.Find("codes", "code", (string)b["code"]);
            if (code == null)
            {
                return 403;
            }
            if (!p.UsedCodes.Add((string)code["code"]))
            {
                return 404;
            }
            p.Star += (int)code["star"];
            return new JObject { ["newStar"] = p.Star };
        }

        // The Google sign-in stand-in's id token is "idtoken:<email>".
        private static string EmailOf(JToken b)
        {
            var token = (string)b["id_Token"];
            // Only the text after the prefix is read as the email, with no signature check. A
            // Google ID token is a JWT that Google signs, and its email sits in the payload.
            return token != null && token.StartsWith("idtoken:") && token.Length > 8 ? token.Substring(8) : null;
        }

        private static Reply GoogleLink(GameState s, Player p, JToken b)
        {
            var email = EmailOf(b);
            if (email == null)
            {
                return 401;
            }
            if (p.Email != null || s.FindByEmail(email) != null)
            {
                return 409;
            }
            p.Email = email;
            return 200;
        }

        // Points the calling device at the player linked to the token's email.
        private static Reply LoadUser(GameState s, string device, JObject b)
        {
            var player = EmailOf(b) == null ? null : s.FindByEmail(EmailOf(b));
            if (player == null || string.IsNullOrEmpty(device))
            {
                return 500;
            }
            s.BindDevice(device, player);
            return 200;
        }

        private static Reply Video(GameState s, Player p, string setting)
        {
            p.Star += (int)s.Setting(setting);
            return new JObject { ["star"] = p.Star };
        }

        private static Reply UnlockChest(GameState s, Player p, JToken b)
        {
            var chest = p.Chests.FirstOrDefault(c => c.ID == ((long?)b["userChestId"] ?? 0));
            if (chest == null)
            {
                return 404;
            }
            if (!chest.Unlocked && !chest.UnlockEndsAt.HasValue)
            {
                if (p.Chests.Any(c => c.UnlockEndsAt.HasValue && c.UnlockEndsAt > s.Now))
                {
                    return 422;
                }
                chest.UnlockEndsAt = s.Now.AddHours((int)s.Chest(chest.ChestId)["hourToOpen"]);
            }
            return new JObject { ["updatedChest"] = s.UserChestView(chest) };
        }

        // A chest not yet unlocked opens only with force, for ceil(remaining hours * 5) medals.
        private static Reply OpenChest(GameState s, Player p, JToken b)
        {
            var chest = p.Chests.FirstOrDefault(c => c.ID == ((long?)b["userChestId"] ?? 0));
            if (chest == null)
            {
                return 404;
            }
            bool ready = chest.Unlocked || (chest.UnlockEndsAt.HasValue && chest.UnlockEndsAt <= s.Now);
            if (!ready)
            {
                if (!((bool?)b["force"] ?? false))
                {
                    return 422;
                }
                double remaining = chest.UnlockEndsAt.HasValue ? s.SecondsUntil(chest.UnlockEndsAt.Value) : (int)s.Chest(chest.ChestId)["hourToOpen"] * 3600.0;
                int cost = (int)Math.Ceiling(remaining / 3600 * 5);
                if (p.Medal < cost)
                {
                    return 402;
                }
                p.Medal -= cost;
            }
            p.Chests.Remove(chest);
            return s.OpenChest(p, chest.ChestId, chest.ID);
        }

        private static Reply FreeChest(GameState s, Player p)
        {
            if (p.NextFreeChest > s.Now)
            {
                return 422;
            }
            p.NextFreeChest = s.Now.AddSeconds((int)s.Setting("freeChestSeconds"));
            return s.OpenChest(p, (int)s.Setting("freeChestId"), s.NewId());
        }

        private static Reply WarChest(GameState s, Player p)
        {
            int cost = (int)s.Setting("warChestCount");
            if (p.WarChest < cost || p.NextWarChest > s.Now)
            {
                return 422;
            }
            p.WarChest -= cost;
            p.NextWarChest = s.Now.AddSeconds((int)s.Setting("warChestSeconds"));
            return s.OpenChest(p, (int)s.Setting("warChestId"), s.NewId());
        }

        // Once per opened chest: the chest's video rewards (stars, medals, cards to one owned card).
        private static Reply VideoChest(GameState s, Player p, JToken b)
        {
            long id = (long?)b["userChestId"] ?? 0;
            if (!p.VideoBonusOpen.TryGetValue(id, out var chestId))
            {
                return 422;
            }
            p.VideoBonusOpen.Remove(id);
            var chest = s.Chest(chestId);
            int star = s.Roll(chest, "minStarVideoReward", "maxStarVideoReward");
            int medal = s.Roll(chest, "minMedalVideoReward", "maxMedalVideoReward");
            p.Star += star;
            p.Medal += medal;
            var gains = new List<KeyValuePair<uint, int>>();
            int cards = (int?)chest["cardVideoReward"] ?? 0;
            if (cards > 0 && p.Cards.Count > 0)
            {
                gains.Add(new KeyValuePair<uint, int>(p.Cards[s.Roll(0, p.Cards.Count - 1)].CardId, cards));
            }
            return s.ChestResult(p, chest, id, star, medal, gains);
        }

        private static bool Paid(string token) => token != null && token.StartsWith("paid:");

        // The daily offers: a shop card for stars (shopCardId), or one of the player's shop items (myShopItemId).
        private static Reply PurchaseMyShop(GameState s, Player p, JToken b)
        {
            s.ShopView(p);
            var token = (string)b["token"];
            long shopCardId = (long?)b["shopCardId"] ?? 0;
            JObject sticker = null;
            if (shopCardId != 0)
            {
                var offer = s.Seed["shop"]["shopCards"].FirstOrDefault(c => (long)c["ID"] == shopCardId);
                if (offer == null)
                {
                    return 404;
                }
                if (p.BoughtShopCards.Contains(shopCardId))
                {
                    return 409;
                }
                if (p.Star < (int)offer["price"])
                {
                    return 402;
                }
                p.Star -= (int)offer["price"];
                s.GiveCards(p, (uint)offer["cardId"], (int)offer["number"]);
                p.BoughtShopCards.Add(shopCardId);
            }
            else
            {
                long itemId = (long?)b["myShopItemId"] ?? 0;
                var item = s.Seed["shop"]["myShopItems"].FirstOrDefault(i => (long)i["ID"] == itemId);
                if (item == null)
                {
                    return 404;
                }
                if (p.BoughtShopItems.Contains(itemId))
                {
                    return 409;
                }
                int number = (int?)item["number"] ?? 0;
                int price = (int?)item["price"] ?? 0;
                switch ((string)item["myShopItemType"])
                {
                    case "StarFree":
                        p.Star += number;
                        break;
                    case "VideoMedal":
                        p.Medal += number;
                        break;
                    case "StarOffer":
                        if (p.Medal < price)
                        {
                            return 402;
                        }
                        p.Medal -= price;
                        p.Star += number;
                        break;
                    case "MedalOffer":
                        if (!Paid(token) || !s.SpendToken(token))
                        {
                            return Paid(token) ? 409 : 402;
                        }
                        p.Medal += number;
                        break;
                    case "Sticker":
                        if (!Paid(token) || !s.SpendToken(token))
                        {
                            return Paid(token) ? 409 : 402;
                        }
                        var owned = new Player.OwnedSticker { ID = s.NewId(), StickerId = (int)item["stickerId"] };
                        p.Stickers.Add(owned);
                        sticker = s.StickerView(owned);
                        break;
                    default:
                        return 400;
                }
                p.BoughtShopItems.Add(itemId);
            }
            return new JObject { ["newUserCards"] = s.CardsView(p), ["newStar"] = p.Star, ["newMedal"] = p.Medal, ["newSticker"] = sticker };
        }

        // A product or shop item by sku. Store-priced ones (Medal, EarlyAccess, Special) need a token the store
        // would have verified: here one that starts with "paid:", spent once. Star and Chest products cost medals.
        private static Reply Purchase(GameState s, Player p, JToken b)
        {
            var sku = (string)b["sku"];
            var token = (string)b["token"];
            var product = s.Find("products", "sku", sku) ?? s.Find("shopItems", "sku", sku);
            if (product == null)
            {
                return 400;
            }
            var type = (string)product["type"];
            int number = (int?)product["number"] ?? 0;
            int price = (int?)product["price"] ?? 0;
            bool store = type == "Medal" || type == "EarlyAccess" || type == "Special";
            if (store && !Paid(token))
            {
                return 402;
            }
            if (!store && p.Medal < price)
            {
                return 402;
            }
            if (!s.SpendToken(token))
            {
                return 409;
            }
            JObject chestResult = null;
            switch (type)
            {
                case "Medal":
                    p.Medal += number;
                    p.IsPremium |= sku == (string)s.Setting("premiumSku");
                    break;
                case "Star":
                    p.Medal -= price;
                    p.Star += number;
                    break;
                case "Chest":
                    p.Medal -= price;
                    chestResult = s.OpenChest(p, (int)product["chestId"], s.NewId());
                    break;
                case "Special":
                    var item = s.Seed["shop"]["myShopItems"].FirstOrDefault(i => (int)i["shopItemId"] == (int)product["ID"]);
                    if (item != null)
                    {
                        s.ShopView(p);
                        p.BoughtShopItems.Add((long)item["ID"]);
                    }
                    chestResult = s.OpenChest(p, (int)product["chestId"], s.NewId(), item?["cNRewardFromChest"] as JObject);
                    break;
                case "EarlyAccess":
                    var card = s.Seed["cards"].FirstOrDefault(c => (string)c["cardState"] == "PURCHASEABLE" && p.Cards.All(o => o.CardId != (uint)c["ID"]));
                    if (card == null)
                    {
                        return 409;
                    }
                    s.GiveCards(p, (uint)card["ID"], 1);
                    break;
                default:
                    return 400;
            }
            return new JObject
            {
                ["is_premium"] = p.IsPremium,
                ["star"] = p.Star,
                ["newMedal"] = p.Medal,
                ["chestResult"] = chestResult,
                ["newSticker"] = null,
                ["newUserCards"] = s.CardsView(p),
            };
        }

        private static IEnumerable<JObject> Messages(GameState s) =>
            s.Seed["messages"].Children<JObject>().Where(m => (bool?)m["available"] ?? true).OrderBy(m => (DateTime)m["fromTime"]);

        private static JObject MessageView(Player p, JObject m) => new JObject
        {
            ["id"] = m["id"],
            ["seen"] = p.SeenMessages.Contains((long)m["id"]),
            ["hasClaimed"] = p.ClaimedMessages.Contains((long)m["id"]),
            ["createTime"] = m["fromTime"],
            ["message"] = m.DeepClone(),
        };

        private static Reply SeenMessage(GameState s, Player p, JToken b)
        {
            long id = (long?)b["messageId"] ?? 0;
            if (!Messages(s).Any(m => (long)m["id"] == id))
            {
                return 404;
            }
            p.SeenMessages.Add(id);
            return 200;
        }

        private static Reply ClaimMessage(GameState s, Player p, JToken b)
        {
            long id = (long?)b["messageId"] ?? 0;
            var message = Messages(s).FirstOrDefault(m => (long)m["id"] == id);
            if (message == null || (string)message["type"] != "Claim" || !p.ClaimedMessages.Add(id))
            {
                return 403;
            }
            p.SeenMessages.Add(id);
            // claimType 1 pays claimAmunt in medals, any other in stars.
            if (((int?)message["claimType"] ?? 0) == 1)
            {
                p.Medal += (int?)message["claimAmunt"] ?? 0;
            }
            else
            {
                p.Star += (int?)message["claimAmunt"] ?? 0;
            }
            return new JObject { ["newStar"] = p.Star, ["newMedal"] = p.Medal };
        }

        private static JObject CurrentTour(GameState s) => s.Seed["tours"].Children<JObject>().FirstOrDefault(t => (bool?)t["isAvailable"] ?? true);

        // Charges the entrance medals and starts a UserTour; a running one (not finished, under 3 loses) is kept.
        private static Reply EnterTour(GameState s, Player p)
        {
            var tour = CurrentTour(s);
            if (tour == null)
            {
                return 404;
            }
            if (p.Tour != null && !p.Tour.IsFinished && p.Tour.Lose < 3)
            {
                return 409;
            }
            int price = (int)tour["entrance_medal"];
            if (p.Medal < price)
            {
                return 402;
            }
            p.Medal -= price;
            p.Tour = new Player.OwnedTour { ID = s.NewId(), TourId = (int)tour["ID"], CreateTime = s.Now };
            return new JObject { ["medal"] = p.Medal, ["tour"] = s.UserTourView(p) };
        }
    }
}
