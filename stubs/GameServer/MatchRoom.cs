// Stand-in game server: one realtime match (two sides, whose turn it is, its deadlines) and the JSON it sends (MatchDataStruct, MatchStep).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class MatchRoom
    {
        public MatchRoom(string id, string scenario, Side left, Side right)
        {
            Id = id;
            Scenario = scenario;
            Left = left;
            Right = right;
            left.Position = "left";
            right.Position = "right";
        }

        // The match_id, also the name of the channel its steps are published on.
        public string Id { get; }
        public string Scenario { get; }
        public Side Left { get; }
        public Side Right { get; }

        // Turns played so far (the last step's turn); the left side holds even turns, as the client starts with "left".
        public int Turn;
        public DateTime Deadline;
        public DateTime NextKeepAlive;
        // The side asked for its state after an "endturn" hash mismatch, until its "synchealth" comes.
        public Side HealthTarget;
        public readonly Dictionary<int, Dictionary<Side, string>> Hashes = new Dictionary<int, Dictionary<Side, string>>();
        // The turn steps published so far (input and timeout), in order: sent again to a side that reconnects.
        public readonly List<JObject> Steps = new List<JObject>();

        public bool IsRobot => Left.Player == null || Right.Player == null;

        public Side Holder => Turn % 2 == 0 ? Left : Right;

        public IEnumerable<Side> Sides => new[] { Left, Right };

        public Side Other(Side side) => side == Left ? Right : Left;

        public Side SideOf(string deviceId)
        {
            if (deviceId == null)
            {
                return null;
            }
            return Left.DeviceId == deviceId ? Left : Right.DeviceId == deviceId ? Right : null;
        }

        // The "start" serverMessage for one human side: RealtimeServerManager.MatchDataStruct.
        public JObject StartView(Side self)
        {
            var rival = Other(self);
            return new JObject
            {
                ["status_code"] = 200,
                ["match_id"] = Id,
                ["position"] = self.Position,
                ["self"] = self.Deck.DeepClone(),
                ["rival"] = new JObject
                {
                    ["name"] = rival.Name,
                    ["trophy"] = rival.Trophy,
                    ["is_robot"] = rival.Player == null,
                    ["country"] = rival.Country,
                    ["deck"] = rival.Deck.DeepClone(),
                },
            };
        }

        // A MatchManager.MatchStep. The client advances a turn only for a turn above the last it saw, so
        // steps that must not advance it (keep-alive, health sync) carry turn 0.
        public static JObject Step(int turn, string type, JToken lastTurnInput = null, JToken healthData = null, string targetUserDeviceId = null) => new JObject
        {
            ["turn"] = turn,
            ["type"] = type,
            ["lastTurnInput"] = lastTurnInput?.DeepClone(),
            ["healthData"] = healthData?.DeepClone(),
            ["targetUserDeviceId"] = targetUserDeviceId,
        };

        public class Side
        {
            // Null for the robot.
            public string DeviceId;
            public string RequestId;
            public Player Player;
            public Realtime.Connection Conn;
            // Set while the side's connection is closed (a client that reconnects repeats its "start").
            public DateTime? GoneSince;
            public string Position;
            public string Name;
            public int Trophy;
            public string Country;
            // SelfDeckStruct {grids, cards}.
            public JObject Deck;

            // Whether the user card id (BulletOnlineData.cardId) is one of this side's deck.
            public bool Owns(string userCardId) => userCardId != null && Deck["cards"].Any(c => (string)c["ID"] == userCardId);
        }
    }
}
