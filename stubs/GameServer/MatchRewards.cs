// Stand-in game server: what a realtime match costs and gives (stars, trophies, a chest, the tour's step) and the "end" answer.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class MatchRewards
    {
        // The card a tour mode plays with (MatchManager.OnMatchStartedDelay), given as the tour's card reward.
        private static readonly Dictionary<string, uint> TourCards = new Dictionary<string, uint>
        {
            ["SoldierTournoment"] = 1,
            ["HellicopterTournoment"] = 3,
            ["DoubleTankTournoment"] = 10,
            ["JetTournoment"] = 5,
            ["MachingunTournoment"] = 4,
        };

        // A scenario match charges its entrance stars when it starts.
        public static void Charge(GameState s, string scenario, Player p)
        {
            var sc = s.Find("scenarios", "name", scenario);
            if (sc != null)
            {
                p.Star = Math.Max(0, p.Star - (int)sc["entrance_star"]);
            }
        }

        // Applies a result (1 win, -1 loss, 0 draw) and answers EndMatchRecieveStruct with the new totals.
        public static JObject Apply(GameState s, string scenario, Player p, int outcome)
        {
            JToken chest = null;
            JToken tourReward = null;
            if (outcome > 0)
            {
                p.Wins++;
            }
            else if (outcome < 0)
            {
                p.Loses++;
            }
            if (scenario == "tour")
            {
                tourReward = Tour(s, p, outcome);
            }
            else
            {
                var sc = s.Find("scenarios", "name", scenario);
                if (sc != null)
                {
                    string key = outcome > 0 ? "winner_reward" : outcome < 0 ? "losser_reward" : "draw_reward";
                    p.Star += (int)sc[(p.IsPremium ? "premium_" : "") + key];
                }
                else if (outcome > 0)
                {
                    p.Star += (int)s.Setting("matchWinStar");
                }
                if (outcome > 0)
                {
                    p.Trophy += (int)s.Setting("matchWinTrophy");
                    p.WarChest = Math.Min(p.WarChest + 1, (int)s.Setting("warChestCount"));
                    chest = GiveChest(s, p);
                }
                else if (outcome < 0)
                {
                    p.Trophy = Math.Max(0, p.Trophy - (int)s.Setting("matchLoseTrophy"));
                }
            }
            return new JObject
            {
                ["star"] = p.Star,
                ["trophy"] = p.Trophy,
                ["rival_surrendered"] = false,
                ["rewardChest"] = chest,
                ["tourReward"] = tourReward,
            };
        }

        // A chest of the seed's matchChestIds (in turn by wins) in the first free slot; null when the slots are full.
        private static JToken GiveChest(GameState s, Player p)
        {
            int slot = Enumerable.Range(1, (int)s.Setting("chestSlots")).FirstOrDefault(i => p.Chests.All(c => c.Slot != i));
            if (slot == 0)
            {
                return null;
            }
            var ids = s.Setting("matchChestIds");
            var chest = new Player.OwnedChest { ID = s.NewId(), ChestId = (int)ids[p.Wins % ids.Count()], Slot = slot };
            p.Chests.Add(chest);
            return s.UserChestView(chest);
        }

        // Moves the player's running UserTour on (win count picks the tourRewards entry of that order; 3 losses end it)
        // and answers TourWinReward for a win, else null.
        private static JToken Tour(GameState s, Player p, int outcome)
        {
            var t = p.Tour;
            if (t == null || t.IsFinished || outcome == 0)
            {
                return null;
            }
            var tour = s.Find("tours", "ID", t.TourId);
            var rewards = tour["tourRewards"].Children<JObject>().ToList();
            if (outcome < 0)
            {
                t.Lose++;
                t.IsFinished = t.Lose >= 3;
                return null;
            }
            t.Win++;
            t.IsFinished = t.Win >= rewards.Count;
            var reward = rewards.FirstOrDefault(r => (int)r["order"] == t.Win);
            if (reward == null)
            {
                return null;
            }
            int amount = (int)reward["amount"];
            var view = new JObject { ["star"] = 0, ["medal"] = 0, ["cardAmount"] = 0, ["card"] = null };
            switch ((string)reward["type"])
            {
                case "Star":
                    p.Star += amount;
                    view["star"] = amount;
                    break;
                case "Medal":
                    p.Medal += amount;
                    view["medal"] = amount;
                    break;
                case "Card":
                    uint cardId = TourCards.TryGetValue((string)tour["mode"] ?? "", out var id) ? id : 1;
                    s.GiveCards(p, cardId, amount);
                    view["cardAmount"] = amount;
                    view["card"] = s.Card(cardId).DeepClone();
                    break;
            }
            return view;
        }
    }
}
