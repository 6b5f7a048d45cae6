// Stand-in game server: the in-memory state (players, devices, catalogues from seed.json) and the JSON views the client reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class GameState
    {
        // Every request runs under this one lock; a host or test that changes state between requests may take it too.
        public readonly object Sync = new object();

        // The catalogues (cards, chests, achievements, products, shop, messages, tour, stickers, codes, settings) as read from seed.json.
        public JObject Seed { get; }

        // GET /version answers these; a test may change them (e.g. Version = 46 for the update dialog).
        public int Version;
        public JToken ServerDownMessage;

        // The server's clock: real UTC time plus an offset that Advance moves (so tests need not wait for timers).
        public TimeSpan ClockOffset;

        private readonly Dictionary<string, long> _devices = new Dictionary<string, long>();
        private readonly Dictionary<long, Player> _players = new Dictionary<long, Player>();
        private readonly HashSet<string> _usedTokens = new HashSet<string>();
        private readonly Random _random = new Random(1234);
        private long _nextId = 1000;

        public GameState(JObject seed)
        {
            Seed = seed;
            Version = (int)seed["version"];
            ServerDownMessage = seed["serverDownMessage"];
            foreach (JObject template in seed["users"] ?? new JArray())
            {
                var player = CreatePlayer(template, (string)template["name"]);
                foreach (var device in template["devices"] ?? new JArray())
                {
                    _devices[(string)device] = player.ID;
                }
            }
        }

        // Reads seed.json: the given path, else the one beside this assembly.
        public static GameState Load(string seedPath = null)
        {
            seedPath = seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            return new GameState(JObject.Parse(File.ReadAllText(seedPath)));
        }

        public DateTime Now => DateTime.UtcNow + ClockOffset;

        public void Advance(TimeSpan time)
        {
            lock (Sync)
            {
                ClockOffset += time;
            }
        }

        public IEnumerable<Player> Players => _players.Values;

        public long NewId() => ++_nextId;

        public JToken Setting(string name) => Seed["settings"][name];

        public Player FindByDevice(string deviceId)
        {
            if (deviceId != null && _devices.TryGetValue(deviceId, out var id))
            {
                return _players[id];
            }
            return null;
        }

        public Player FindByEmail(string email) => _players.Values.FirstOrDefault(p => p.Email == email);

        public void BindDevice(string deviceId, Player player) => _devices[deviceId] = player.ID;

        // A store token may be spent once; false when it was spent before.
        public bool SpendToken(string token) => _usedTokens.Add(token ?? "");

        public int Roll(int min, int max) => max <= min ? min : _random.Next(min, max + 1);

        public int Roll(JObject item, string minKey, string maxKey) => Roll((int?)item[minKey] ?? 0, (int?)item[maxKey] ?? 0);

        // First entry of a seed catalogue whose field equals the value.
        public JObject Find(string catalogue, string field, object value)
        {
            var wanted = value?.ToString();
            return Seed[catalogue]?.Children<JObject>().FirstOrDefault(t => (string)t[field] == wanted);
        }

        public JObject Card(uint id) => Find("cards", "ID", id);

        public JObject Chest(int id) => Find("chests", "ID", id);

        // A player built from a template of the seed ("newUser" or one of "users").
        public Player CreatePlayer(JObject template, string name)
        {
            var p = new Player
            {
                ID = NewId(),
                Name = name,
                Email = (string)template["email"],
                Star = (int?)template["star"] ?? 0,
                Medal = (int?)template["medal"] ?? 0,
                Wins = (int?)template["wins"] ?? 0,
                Loses = (int?)template["loses"] ?? 0,
                Trophy = (int?)template["trophy"] ?? 0,
                WarChest = (int?)template["warChest"] ?? 0,
                Tut = (int?)template["tut"] ?? 0,
                IsPremium = (bool?)template["is_premium"] ?? false,
                Country = (string)template["country"],
            };
            foreach (var c in template["cards"] ?? new JArray())
            {
                p.Cards.Add(new Player.OwnedCard { ID = (uint)NewId(), CardId = (uint)c["cardId"], Degree = (int?)c["degree"] ?? 1, Number = (int?)c["number"] ?? 0 });
            }
            foreach (var d in template["deck"] ?? new JArray())
            {
                var owned = p.Cards.First(c => c.CardId == (uint)d["cardId"] && p.Grids.All(g => g.UserCardId != c.ID));
                p.Grids.Add(new Player.DeckSlot { UserCardId = owned.ID, X = (int)d["x"], Y = (int)d["y"] });
            }
            foreach (var a in Seed["achievements"])
            {
                p.Achievements[(string)a["key"]] = new Player.Progress();
            }
            foreach (var c in template["chests"] ?? new JArray())
            {
                p.Chests.Add(new Player.OwnedChest { ID = NewId(), ChestId = (int)c["chestId"], Slot = (int)c["slot"], Unlocked = (bool?)c["unlocked"] ?? false });
            }
            foreach (var s in template["stickers"] ?? new JArray())
            {
                p.Stickers.Add(new Player.OwnedSticker { ID = NewId(), StickerId = (int)s });
            }
            _players[p.ID] = p;
            return p;
        }

        // Adds n cards of a card: every owned copy shares the count; an unowned card becomes a new UserCard.
        public void GiveCards(Player p, uint cardId, int n)
        {
            var owned = p.Cards.Where(c => c.CardId == cardId).ToList();
            if (owned.Count == 0)
            {
                p.Cards.Add(new Player.OwnedCard { ID = (uint)NewId(), CardId = cardId, Number = Math.Max(0, n - 1) });
                return;
            }
            foreach (var c in owned)
            {
                c.Number += n;
            }
        }

        // Opens a chest for the player and answers an OpenChestResult. Card energies go only to cards the player owns:
        // the fixed ones ({cardName: number}) if given, else cardTypeReward random owned cards sharing a rolled total.
        // The player's first chest and every "newCardEvery" (setting) after it also give the first card by order the
        // player doesn't own yet (not one the shop sells, PURCHASEABLE), while one is left.
        public JObject OpenChest(Player p, int chestId, long userChestId, JObject fixedCards = null)
        {
            var chest = Chest(chestId);
            int star = Roll(chest, "minStarReward", "maxStarReward");
            int medal = (int?)chest["medalReward"] ?? 0;
            var gains = new List<KeyValuePair<uint, int>>();
            var ownedIds = p.Cards.Select(c => c.CardId).Distinct().ToList();
            if (fixedCards != null)
            {
                foreach (var pair in fixedCards)
                {
                    var card = Find("cards", "name", pair.Key);
                    if (card != null && ownedIds.Contains((uint)card["ID"]))
                    {
                        gains.Add(new KeyValuePair<uint, int>((uint)card["ID"], (int)pair.Value));
                    }
                }
            }
            else
            {
                int types = Math.Min((int?)chest["cardTypeReward"] ?? 0, ownedIds.Count);
                int total = Roll(chest, "minCardReward", "maxCardReward");
                var picked = ownedIds.OrderBy(_ => _random.Next()).Take(types).ToList();
                for (int i = 0; i < picked.Count; i++)
                {
                    gains.Add(new KeyValuePair<uint, int>(picked[i], total / types + (i == 0 ? total % types : 0)));
                }
            }
            uint? newCardId = null;
            int every = (int?)Setting("newCardEvery") ?? 0;
            if (every > 0 && p.ChestOpened % every == 0)
            {
                newCardId = (uint?)Seed["cards"].Where(c => (string)c["cardState"] != "PURCHASEABLE" && !ownedIds.Contains((uint)c["ID"])).OrderBy(c => (int)c["order"]).FirstOrDefault()?["ID"];
            }
            p.Star += star;
            p.Medal += medal;
            p.ChestOpened++;
            p.VideoBonusOpen[userChestId] = chestId;
            return ChestResult(p, chest, userChestId, star, medal, gains, newCardId);
        }

        // newCard is the UserCard of a card the chest gives the player for the first time.
        public JObject ChestResult(Player p, JObject chest, long userChestId, int star, int medal, List<KeyValuePair<uint, int>> cardGains, uint? newCardId = null)
        {
            var energies = new JArray();
            foreach (var gain in cardGains.Where(g => g.Value > 0))
            {
                GiveCards(p, gain.Key, gain.Value);
                energies.Add(new JObject { ["card"] = Card(gain.Key).DeepClone(), ["number"] = gain.Value });
            }
            JObject newCard = null;
            if (newCardId.HasValue)
            {
                GiveCards(p, newCardId.Value, 1);
                newCard = UserCardView(p.Cards.First(c => c.CardId == newCardId.Value));
            }
            return new JObject
            {
                ["reward"] = new JObject { ["star"] = star, ["medal"] = medal, ["cardEnergies"] = energies, ["newCard"] = newCard },
                ["newStar"] = p.Star,
                ["newMedal"] = p.Medal,
                ["newUserCards"] = CardsView(p),
                ["newUserChests"] = ChestsView(p),
                ["userChestId"] = userChestId,
                ["chest"] = chest.DeepClone(),
            };
        }

        public long SecondsUntil(DateTime time) => Math.Max(0, (long)Math.Ceiling((time - Now).TotalSeconds));

        public JObject UserCardView(Player.OwnedCard c) => new JObject
        {
            ["ID"] = c.ID,
            ["card"] = Card(c.CardId).DeepClone(),
            ["degree"] = c.Degree,
            ["number"] = c.Number,
        };

        public JArray CardsView(Player p) => new JArray(p.Cards.Select(UserCardView));

        public JObject UserChestView(Player.OwnedChest c)
        {
            long remaining = c.UnlockEndsAt.HasValue ? SecondsUntil(c.UnlockEndsAt.Value) : 0;
            return new JObject
            {
                ["ID"] = c.ID,
                ["chest"] = Chest(c.ChestId).DeepClone(),
                ["slot"] = c.Slot,
                ["remainingUnlockingTime"] = remaining,
                ["unlocking"] = c.UnlockEndsAt.HasValue && remaining > 0,
                ["unlocked"] = c.Unlocked || (c.UnlockEndsAt.HasValue && remaining == 0),
            };
        }

        public JArray ChestsView(Player p) => new JArray(p.Chests.OrderBy(c => c.Slot).Select(UserChestView));

        public JObject StickerView(Player.OwnedSticker s)
        {
            var db = Find("stickers", "ID", s.StickerId);
            return new JObject { ["ID"] = s.ID, ["name"] = db["name"], ["stickerDB"] = db.DeepClone() };
        }

        public JObject UserTourView(Player p)
        {
            var t = p.Tour;
            if (t == null)
            {
                return null;
            }
            return new JObject
            {
                ["ID"] = t.ID,
                ["tour"] = Find("tours", "ID", t.TourId)?.DeepClone(),
                ["user_ID"] = p.ID,
                ["win"] = t.Win,
                ["lose"] = t.Lose,
                ["isFinished"] = t.IsFinished,
                ["createTime"] = t.CreateTime,
            };
        }

        public JArray AchievementsView(Player p) => new JArray(Seed["achievements"].Select(a => new JObject
        {
            ["achievement"] = a.DeepClone(),
            ["value"] = p.Achievements[(string)a["key"]].Value,
            ["has_claimed"] = p.Achievements[(string)a["key"]].Claimed,
        }));

        // The User the client deserializes from GET /user.
        public JObject UserView(Player p) => new JObject
        {
            ["ID"] = p.ID,
            ["name"] = p.Name,
            ["email"] = p.Email,
            ["googleId"] = p.Email,
            ["country"] = p.Country,
            ["star"] = p.Star,
            ["medal"] = p.Medal,
            ["wins"] = p.Wins,
            ["loses"] = p.Loses,
            ["trophy"] = p.Trophy,
            ["is_premium"] = p.IsPremium,
            ["warChest"] = p.WarChest,
            ["chestOpened"] = p.ChestOpened,
            ["tut"] = p.Tut,
            ["chests"] = ChestsView(p),
            ["cards"] = CardsView(p),
            ["grids"] = new JArray(p.Grids.Select(g => new JObject { ["user_card_id"] = g.UserCardId, ["x"] = g.X, ["y"] = g.Y })),
            ["achievements"] = AchievementsView(p),
            ["remainingTimeToFreeChest"] = SecondsUntil(p.NextFreeChest),
            ["remainingTimeToWarChest"] = SecondsUntil(p.NextWarChest),
            ["unOpenedBoughtChestId"] = 0,
            ["tour"] = UserTourView(p),
            ["stickers"] = new JArray(p.Stickers.Select(StickerView)),
        };

        // The player's shop of the day (UserShop); purchases are forgotten when the day turns.
        public JObject ShopView(Player p)
        {
            var day = Now.Date;
            if (p.ShopDay != day)
            {
                p.ShopDay = day;
                p.BoughtShopCards.Clear();
                p.BoughtShopItems.Clear();
            }
            var shop = (JObject)Seed["shop"];
            var cards = new JArray(shop["shopCards"].Select(c => new JObject
            {
                ["ID"] = c["ID"],
                ["card"] = Card((uint)c["cardId"]).DeepClone(),
                ["number"] = c["number"],
                ["price"] = c["price"],
                ["hasPurchased"] = p.BoughtShopCards.Contains((long)c["ID"]),
                ["createdTime"] = day,
            }));
            var items = new JArray(shop["myShopItems"].Select(i => MyShopItemView(p, (JObject)i)));
            return new JObject
            {
                ["ID"] = p.ID,
                ["shopCards"] = cards,
                ["renewTime"] = day,
                ["remainingTime"] = SecondsUntil(day.AddDays(1)),
                ["myShopItems"] = items,
            };
        }

        private JObject MyShopItemView(Player p, JObject i)
        {
            var view = new JObject
            {
                ["ID"] = i["ID"],
                ["shopItem"] = Find("shopItems", "ID", (int)i["shopItemId"])?.DeepClone(),
                ["number"] = i["number"] ?? 0,
                ["price"] = i["price"] ?? 0,
                ["hasPurchased"] = p.BoughtShopItems.Contains((long)i["ID"]),
                ["chest"] = i["chestId"] != null ? Chest((int)i["chestId"]).DeepClone() : null,
                ["sticker"] = i["stickerId"] != null ? Find("stickers", "ID", (int)i["stickerId"]).DeepClone() : null,
                ["myShopItemCards"] = new JArray(),
                ["cNRewardFromChest"] = i["cNRewardFromChest"]?.DeepClone() ?? new JObject(),
            };
            if (i["myShopItemType"] != null)
            {
                view["myShopItemType"] = i["myShopItemType"];
            }
            return view;
        }

        public JObject Leaderboard(Player self, Func<Player, int> score)
        {
            var ranked = _players.Values.OrderByDescending(score).ThenBy(p => p.ID).ToList();
            JObject Row(Player p) => new JObject { ["rank"] = ranked.IndexOf(p) + 1, ["name"] = p.Name, ["score"] = score(p) };
            return new JObject
            {
                ["result"] = new JArray(ranked.Take(50).Select(Row)),
                ["self"] = Row(self),
            };
        }
    }
}
