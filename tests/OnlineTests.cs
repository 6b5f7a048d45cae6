// J17 (and J10's tour match): online matchmaking and the realtime match, from the menu through the example's scenes
// against the stand-in server in-process. The rival is the server's robot, or a second player played here with the
// protocol over a raw websocket (two game clients in one process would share the engine's statics).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Example;
using Example.Units;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server;
using TrueSync;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class OnlineTests
{
    // The menu's events page, then its normal match (EventManager.RequestNormal).
    private static void AskForNormalMatch(Game game)
    {
        Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && User.Instance != null));
        Game.Type("press scenarioButton");
        Assert.True(game.RunUntil(() => Game.Find("NormalMatchButton") != null));
        Game.Type("press NormalMatchButton");
    }

    private static Army Unit(string name, PlayerType side) => MatchManager.Armies.First(a => a.armyName == name && a.PlayerType == side);

    // Until the match intro is over and the first turn is given.
    private static void WaitForFirstTurn(Game game)
    {
        Assert.True(game.RunUntil(() => MatchManager.MATCH_ID != null && Game.Text("Turn") is "yourTurn" or "opponentTurn"));
    }

    [Fact]
    public void J17_RequestFindsARobotRival_AndTheMatchStartsWithBothDecks()
    {
        using (var game = new Game())
        {
            game.Server.Realtime.RobotWait = TimeSpan.FromSeconds(1);
            game.Launch();
            AskForNormalMatch(game);
            Assert.True(game.RunUntil(() => Game.Find("MatchMaking") != null));
            Assert.Equal("searchOnline", Game.Text("requestLabel"));
            Assert.Null(Game.Find("Match"));
            WaitForFirstTurn(game);

            Assert.Null(Game.Find("MainMenu"));
            Assert.Equal(game.Server.Realtime.Matches.Single().Id, MatchManager.MATCH_ID);
            Assert.Equal(14, MatchManager.Armies.Count);
            Assert.Equal(7, MatchManager.Armies.Count(a => a.PlayerType == PlayerType.Player));
            Assert.True(RealtimeServerManager.Instance.MatchData.rival.is_robot);
            // The first request waits alone, so it is the left side and moves first.
            Assert.Equal("yourTurn", Game.Text("Turn"));

            // The match screen hidden and shown again keeps one win handler of its own.
            MatchManager manager = UnityEngine.Object.FindObjectOfType<MatchManager>();
            int handlers = manager.winAction.GetInvocationList().Length;
            GameObject ui = Game.Find("MatchUI");
            ui.SetActive(false);
            ui.SetActive(true);
            Assert.Equal(handlers, manager.winAction.GetInvocationList().Length);
        }
    }

    [Fact]
    public void J17_EachSidesShotPlaysOnBoth_TurnsChange_AndATurnTimesOut()
    {
        using (var game = new Game())
        using (var rival = new Rival(game.Server.RealtimeUrl, "device-0002"))
        {
            JObject start = StartAgainst(rival, game);
            Assert.Equal("left", (string)start["position"]);
            Assert.Equal("right", RealtimeServerManager.Instance.MatchData.position);
            Assert.Equal("opponentTurn", Game.Text("Turn"));

            // The rival's soldier fires at this side's gunner; the server relays it as turn 1's step.
            uint soldierId = (uint)start["self"]["cards"].First(c => (string)c["card"]["name"] == "SimpleSoldier")["ID"];
            Army rivalSoldier = MatchManager.GetArmy(soldierId);
            Army myGunner = Unit("MachineGun", PlayerType.Player);
            Vector3 d = myGunner.transform.position - rivalSoldier.transform.position;
            var aim = Quaternion.Euler(0, 0, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg).ToTSQuaternion();
            rival.Emit("input", 0, new BulletOnlineData
            {
                id = Guid.NewGuid().ToString(),
                cardId = soldierId,
                data = JsonConvert.SerializeObject(new[] { new SoldureBulletData { x = aim.x, y = aim.y, z = aim.z, w = aim.w } }),
            });
            Assert.Equal(1, (int)rival.Next(game, "#publish", s => (string)s["type"] == "input")["turn"]);
            Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Player));
            Assert.True(myGunner.Health < myGunner.MaxHealth);
            Assert.Equal("yourTurn", Game.Text("Turn"));

            // This side's soldier fires at the rival's gunner, aimed by touch: the rival gets it as turn 2's step.
            Army mySoldier = Unit("SimpleSoldier", PlayerType.Player);
            Army rivalGunner = Unit("MachineGun", PlayerType.Opponent);
            Vector3 from = mySoldier.transform.position;
            Touches.Drag(Touches.OnScreen(from), Touches.OnScreen(from - (rivalGunner.transform.position - from)));
            JObject step = rival.Next(game, "#publish", s => (string)s["type"] == "input");
            Assert.Equal(2, (int)step["turn"]);
            Assert.Equal("device-0001", (string)step["lastTurnInput"]["userDeviceId"]);
            Assert.Equal(mySoldier.ID, (uint)step["lastTurnInput"]["data"]["cardId"]);
            Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Opponent));
            Assert.True(rivalGunner.Health < rivalGunner.MaxHealth);

            // The rival lets its turn run out: the server's step without input gives the turn back.
            game.Server.State.Advance(game.Server.Realtime.TurnTimeout + game.Server.Realtime.TurnGrace);
            Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Player));
            Assert.Equal(3, MatchManager.TURN_NUMBER);
        }
    }

    [Fact]
    public void J17_APointUnitsShotIsSentOnce_FurtherTapsBeforeItComesBackSendNothing()
    {
        using (var game = new Game())
        using (var rival = new Rival(game.Server.RealtimeUrl, "device-0002"))
        {
            // The grenade thrower (it aims at any point) in the tank's place, beside the sniper (it aims at enemies).
            var tester = game.Server.State.FindByDevice("device-0001");
            uint Owned(uint card) => tester.Cards.First(c => c.CardId == card).ID;
            tester.Grids.First(g => g.UserCardId == Owned(7)).UserCardId = Owned(8);
            StartAgainst(rival, game);
            Army gunner = Unit("MachineGun", PlayerType.Opponent);
            foreach (string name in new[] { "Sniper", "Grenade" })
            {
                game.Server.State.Advance(game.Server.Realtime.TurnTimeout + game.Server.Realtime.TurnGrace);
                Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Player));
                // Select the unit, tap the rival's gunner, tap it again; what the unit sends is held back until then.
                Army unit = Unit(name, PlayerType.Player);
                Action<object> send = unit.sendData;
                var sent = new List<object>();
                unit.sendData = sent.Add;
                foreach (Army at in new[] { unit, gunner, gunner })
                {
                    Touches.Tap(Touches.OnScreen(at.transform.position));
                }
                Assert.True(game.RunUntil(() => Touches.Pending == 0));
                Host.RunFrames(2);
                Assert.Single(sent);
                send(sent[0]);
                Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Opponent), name);
            }
        }
    }

    // The rival's turn runs out; a second after the turn change this side sends its state's hash for turn 1, which
    // differs from the rival's: the server's request for the left side's state.
    private static JObject HashesDiffer(Game game, Rival rival)
    {
        game.Server.State.Advance(game.Server.Realtime.TurnTimeout + game.Server.Realtime.TurnGrace);
        Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Player));
        rival.Emit("endturn", 1, "not-the-same-hash");
        return rival.Next(game, "#publish", s => (string)s["type"] == "HealthUpdateRequest");
    }

    [Fact]
    public void J17_WhenTheTurnsHashesDiffer_TheLeftSidesStateIsSyncedHere()
    {
        using (var game = new Game())
        using (var rival = new Rival(game.Server.RealtimeUrl, "device-0002"))
        {
            StartAgainst(rival, game);
            JObject request = HashesDiffer(game, rival);
            Assert.Equal("device-0002", (string)request["targetUserDeviceId"]);

            // The left side (the rival) answers with its state: here the gunner has 50 health left and the turn is ours.
            // Its snapshot lists the left grid's units, then the right grid's (this side's).
            var state = UnityEngine.Object.FindObjectOfType<MatchManager>().GetGameState;
            Army gunner = Unit("MachineGun", PlayerType.Player);
            Transform mine = gunner.transform.parent.parent, left = Unit("MachineGun", PlayerType.Opponent).transform.parent.parent;
            int index = left.childCount + Enumerable.Range(0, mine.childCount).First(i => mine.GetChild(i).GetChild(0).GetComponent<Army>() == gunner);
            state[index].health = 50;
            rival.Emit("synchealth", 1, new MatchManager.GameSyncStruct { turnNumber = 1, playerType = PlayerType.Opponent, armiesData = state });
            Assert.True(game.RunUntil(() => gunner.Health == 50));
            Assert.Equal(PlayerType.Player, MatchManager.turn);
        }
    }

    [Fact]
    public void J17_ASyncLeavingTheRivalNoHealth_EndsInOneWin_CountedOnceByEachVictoryAchievement()
    {
        using (var game = new Game())
        using (var rival = new Rival(game.Server.RealtimeUrl, "device-0002"))
        {
            var tester = game.Server.State.FindByDevice("device-0001");
            StartAgainst(rival, game);
            int inARow = tester.Achievements["victory3"].Value, wins = tester.Achievements["victory50"].Value;
            HashesDiffer(game, rival);

            // The rival's state (its own units, the left grid's, first) has no health left; its sync and the next
            // turn step both come in before the next frame, so both start a winner check.
            var state = UnityEngine.Object.FindObjectOfType<MatchManager>().GetGameState;
            int left = Unit("MachineGun", PlayerType.Opponent).transform.parent.parent.childCount;
            state.Take(left).ToList().ForEach(unit => unit.health = 0);
            rival.Emit("synchealth", 1, new MatchManager.GameSyncStruct { turnNumber = 1, playerType = PlayerType.Opponent, armiesData = state });
            game.Server.State.Advance(game.Server.Realtime.TurnTimeout + game.Server.Realtime.TurnGrace);
            // The steps waiting in the game's queue (UnityThread), as their texts.
            var queue = (List<Action>)typeof(UnityThread).GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Func<string, bool> queued = type => { lock (queue) { return queue.Any(a => a.Target?.GetType().GetField("data1")?.GetValue(a.Target).ToString().Contains(type) == true); } };
            Assert.True(SpinWait.SpinUntil(() => queued("\"HealthUpdate\"") && queued("\"timeout\""), 5000));
            Assert.True(game.RunUntil(() => Game.Find("EndMatch") != null));
            Assert.Equal("youWin", Game.Text("EndMatch/Win"));
            Assert.True(game.RunUntil(() => tester.Achievements["victory50"].Value > wins));
            Host.RunFrames(30);
            Assert.Equal(wins + 1, tester.Achievements["victory50"].Value);
            Assert.Equal(inARow + 1, tester.Achievements["victory3"].Value);
        }
    }

    [Fact]
    public void J17_TheRivalLeaves_TheEndShowsTheServersRewards()
    {
        using (var game = new Game())
        using (var rival = new Rival(game.Server.RealtimeUrl, "device-0002"))
        {
            game.Server.Realtime.RobotWait = TimeSpan.FromMinutes(5);
            var tester = game.Server.State.FindByDevice("device-0001");
            int star = tester.Star, trophy = tester.Trophy, chests = tester.Chests.Count;
            game.Launch();
            AskForNormalMatch(game);
            rival.Ask("normal");
            rival.Next(game, "start");
            WaitForFirstTurn(game);

            RivalLeaves(game, rival);
            Assert.True(game.RunUntil(() => Game.Find("EndMatch") != null));
            Assert.Equal(star + 30, tester.Star);
            Assert.Equal(trophy + 30, tester.Trophy);
            Assert.Equal(chests + 1, tester.Chests.Count);
            Assert.Equal("youWin", Game.Text("EndMatch/Win"));
            Assert.NotNull(Game.Find("_chestGo"));
            Assert.Equal(game.Server.State.Chest(tester.Chests.Last().ChestId)["name"].ToString(), Game.Text("_chestLabel"));
            Assert.Equal("opponentLeave", Game.Text("ErrorDialog/Message"));

            // OK (shown after 5 s) goes back to the menu, which shows the server's new totals.
            Assert.True(game.RunUntil(() => Game.Find("EndMatch/OkButton") != null));
            Game.Type("press OkButton");
            Assert.True(game.RunUntil(() => Game.Text("TopBar/Stars") == (star + 30).ToString()));
            Assert.False(MatchManager.ONLINE);
        }
    }

    [Fact]
    public void J17_CancelGoesBackToTheEventsPage_AndNoMatchBegins()
    {
        using (var game = new Game())
        {
            game.Server.Realtime.RobotWait = TimeSpan.FromSeconds(2);
            game.Launch();
            AskForNormalMatch(game);
            // Once the search is on the server, cancel.
            Assert.True(game.RunUntil(() => PendingOnServer(game) == 1 && Game.Find("CancelButton") != null));
            Game.Type("press CancelButton");
            Assert.True(game.RunUntil(() => Game.Find("EventsMain") != null && Game.Find("MatchMaking") == null));
            Assert.Equal(0, PendingOnServer(game));

            game.Server.State.Advance(TimeSpan.FromSeconds(5));
            game.RunUntil(() => false, 1);
            Assert.Empty(game.Server.Realtime.Matches);
            Assert.Null(Game.Find("Match"));
        }
    }

    [Fact]
    public void J17_ADroppedConnectionShowsTheWifiDialog_AndReconnectsToTheSameSearch()
    {
        using (var game = new Game())
        using (var relay = new Relay(game.Server.Port))
        {
            game.Server.Realtime.RobotWait = TimeSpan.FromMinutes(5);
            game.Launch();
            Settings.RealtimeUrl = "ws://127.0.0.1:" + relay.Port + "/socketcluster/";
            AskForNormalMatch(game);
            Assert.True(game.RunUntil(() => PendingOnServer(game) == 1));

            relay.DropAll();
            Assert.True(game.RunUntil(() => Game.Find("WifiDialog") != null));
            float shown = Time.time;
            // The socket reconnects by itself (3 s later), closes the dialog and repeats the same request.
            // (Waits on the socket run no frames, so the game's clock stays near the drop.)
            Assert.True(SpinWait.SpinUntil(() => relay.Accepted >= 2, 15000));
            Assert.True(game.RunUntil(() => Game.Find("WifiDialog") == null, 15));
            Assert.Equal(1, PendingOnServer(game));

            // Dropped again half a minute later: the dialog's minute counts from this drop, not from the first.
            Host.RunFor(30f);
            relay.Refuse = true;
            relay.DropAll();
            Assert.True(game.RunUntil(() => Game.Find("WifiDialog") != null));
            Host.RunFor(shown + 61f - Time.time);
            Assert.NotNull(Game.Find("WifiDialog"));
            Assert.NotNull(Game.Find("MatchMaking"));
            relay.Refuse = false;
            Assert.True(SpinWait.SpinUntil(() => relay.Accepted >= 3, 15000));
            Assert.True(game.RunUntil(() => Game.Find("WifiDialog") == null, 15));

            game.Server.Realtime.RobotWait = TimeSpan.Zero;
            WaitForFirstTurn(game);
            Assert.Single(game.Server.Realtime.Matches);
        }
    }

    [Fact]
    public void J10_TourMatchPlaysTheToursCard_AndAWinGivesTheToursReward()
    {
        using (var game = new Game())
        using (var rival = new Rival(game.Server.RealtimeUrl, "device-0002"))
        {
            game.Server.Realtime.RobotWait = TimeSpan.FromMinutes(5);
            var tester = game.Server.State.FindByDevice("device-0001");
            tester.Tour = new GameServer.Player.OwnedTour { ID = game.Server.State.NewId(), TourId = 1, CreateTime = game.Server.State.Now };
            int star = tester.Star;
            rival.Ask("tour");
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && User.Instance?.tour != null));
            Game.Type("press scenarioButton");
            Assert.True(game.RunUntil(() => Game.Find("EventsPanel") != null));
            Game.Type("EventsPanel.ShowTournomentPanel");
            Assert.True(game.RunUntil(() => Game.Find("TournomentPanel") != null));
            Game.Type("press TourMatchButton");
            rival.Next(game, "start");
            WaitForFirstTurn(game);
            // The soldier tour: every unit of both decks is a soldier.
            Assert.All(MatchManager.Armies, a => Assert.Equal("SimpleSoldier", a.armyName));

            RivalLeaves(game, rival);
            Assert.True(game.RunUntil(() => Game.Find("EndMatch") != null));
            Assert.Equal(1, tester.Tour.Win);
            Assert.Equal(star + 100, tester.Star);
            Assert.NotNull(Game.Find("_tournomentStarGo"));

            // Back in the menu, the tour page opened twice shows its five steps, the won one once.
            Assert.True(game.RunUntil(() => Game.Find("EndMatch/OkButton") != null));
            Game.Type("press OkButton");
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && User.Instance.tour?.win == 1));
            Game.Type("press scenarioButton");
            for (int i = 0; i < 2; i++)
            {
                Assert.True(game.RunUntil(() => Game.Find("EnterButton") != null));
                Game.Type("press EnterButton");
                Assert.True(game.RunUntil(() => Game.Find("TournomentPanel") != null));
                Host.RunFrames(2);
                Assert.Equal(1, ConsoleCommands.FindAny("RoadmapWon").transform.childCount);
                Assert.Equal(4, ConsoleCommands.FindAny("Roadmap").transform.childCount);
                Game.Type("press BackButton");
            }
        }
    }

    // The rival asks first (the left side, moving first), then this side from the menu; until the first turn.
    private static JObject StartAgainst(Rival rival, Game game)
    {
        game.Server.Realtime.RobotWait = TimeSpan.FromMinutes(5);
        rival.Ask("normal");
        game.Launch();
        AskForNormalMatch(game);
        JObject start = rival.Next(game, "start");
        rival.Subscribe((string)start["match_id"]);
        WaitForFirstTurn(game);
        return start;
    }

    // The rival's connection closes and stays closed past the server's surrender time.
    private static void RivalLeaves(Game game, Rival rival)
    {
        rival.Dispose();
        Assert.True(game.RunUntil(() => game.Server.Realtime.Matches.Single().Sides.Any(side => side.GoneSince != null)));
        game.Server.State.Advance(game.Server.Realtime.SurrenderTimeout);
    }

    private static int PendingOnServer(Game game)
    {
        lock (game.Server.State.Sync)
        {
            var waiting = typeof(GameServer.Realtime).GetField("_waiting", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return ((System.Collections.IList)waiting.GetValue(game.Server.Realtime)).Count;
        }
    }

    // The second player, speaking the SocketCluster protocol the game's socket speaks: a handshake, emits whose
    // data is RealtimeServerManager.MessageStruct as a JSON string, channel subscriptions; it keeps what comes in.
    private sealed class Rival : IDisposable
    {
        private readonly ClientWebSocket _ws = new ClientWebSocket();
        private readonly BlockingCollection<JObject> _in = new BlockingCollection<JObject>();
        private readonly string _device;
        private string _matchId;
        private int _cid;

        public Rival(string url, string device)
        {
            _device = device;
            _ws.ConnectAsync(new Uri(url), CancellationToken.None).Wait(5000);
            Send(new JObject { ["event"] = "#handshake", ["data"] = new JObject(), ["cid"] = ++_cid });
            Task.Run(async () =>
            {
                var buffer = new byte[1 << 16];
                while (_ws.State == WebSocketState.Open)
                {
                    var r = await _ws.ReceiveAsync(buffer, CancellationToken.None);
                    string text = Encoding.UTF8.GetString(buffer, 0, r.Count);
                    if (text == "#1")
                    {
                        Send("#2");
                    }
                    else if (text.StartsWith("{"))
                    {
                        _in.Add(JObject.Parse(text));
                    }
                }
            });
        }

        public void Ask(string scenario) => Emit("start", 0, new { device_id = _device, scenario, requestId = Guid.NewGuid().ToString(), abParam = "admin" });

        public void Subscribe(string matchId)
        {
            _matchId = matchId;
            Send(new JObject { ["event"] = "#subscribe", ["data"] = new JObject { ["channel"] = matchId }, ["cid"] = ++_cid });
        }

        public void Emit(string action, int turn, object data)
        {
            var message = new RealtimeServerManager.MessageStruct { userDeviceId = _device, action = action, data = data, turn = turn, matchId = _matchId };
            Send(new JObject { ["event"] = action, ["data"] = JsonConvert.SerializeObject(message), ["cid"] = ++_cid });
        }

        // The data of the next serverMessage with that eventName (or of the next channel step, for "#publish"),
        // while the game runs.
        public JObject Next(Game game, string eventName, Func<JObject, bool> where = null)
        {
            JObject found = null;
            game.RunUntil(() =>
            {
                while (found == null && _in.TryTake(out JObject frame))
                {
                    var data = frame["data"] as JObject;
                    found = (string)frame["event"] == "#publish" ? (eventName == "#publish" ? (JObject)data["data"] : null)
                        : (string)frame["event"] == "serverMessage" && (string)data["eventName"] == eventName ? (JObject)data["data"] : null;
                    found = found != null && (where == null || where(found)) ? found : null;
                }
                return found != null;
            });
            return found ?? throw new TimeoutException("no " + eventName);
        }

        private void Send(object frame)
        {
            lock (_ws)
            {
                string text = frame is string s ? s : JsonConvert.SerializeObject(frame);
                _ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None).Wait(5000);
            }
        }

        public void Dispose()
        {
            if (_ws.State == WebSocketState.Open)
            {
                _ws.Abort();
            }
            _ws.Dispose();
        }
    }

    // A TCP relay to the server's port whose connections can be cut, as a lost network would.
    private sealed class Relay : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<TcpClient> _open = new List<TcpClient>();
        public int Accepted;
        // While set, a new connection is closed at once, as with no network.
        public bool Refuse;

        public Relay(int serverPort)
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await _listener.AcceptTcpClientAsync();
                    if (Refuse)
                    {
                        client.Close();
                        continue;
                    }
                    var server = new TcpClient();
                    await server.ConnectAsync(IPAddress.Loopback, serverPort);
                    lock (_open)
                    {
                        _open.Add(client);
                        _open.Add(server);
                        Accepted++;
                    }
                    _ = client.GetStream().CopyToAsync(server.GetStream()).ContinueWith(_ => server.Close());
                    _ = server.GetStream().CopyToAsync(client.GetStream()).ContinueWith(_ => client.Close());
                }
            });
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void DropAll()
        {
            lock (_open)
            {
                _open.ForEach(c => c.Close());
                _open.Clear();
            }
        }

        public void Dispose()
        {
            DropAll();
            _listener.Stop();
        }
    }
}
