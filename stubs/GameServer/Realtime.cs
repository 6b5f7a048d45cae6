// Stand-in game server: the realtime SocketCluster side (websocket path /socketcluster/): handshake, pings, acks,
// channels, and the match events RealtimeServerManager sends (start, cancel, input, sticker, endturn, synchealth, end).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Realtime
    {
        // Timings on the server's clock (GameState.Now, so GameState.Advance moves them too); tests may set them lower.
        public TimeSpan RobotWait = TimeSpan.FromSeconds(3);
        // GameConstants.PlayerTime; the grace covers the 3.5 s match intro, shot animations and latency.
        public TimeSpan TurnTimeout = TimeSpan.FromSeconds(15);
        public TimeSpan TurnGrace = TimeSpan.FromSeconds(5);
        // Clients show "disconnectClient" after 10 s without a step.
        public TimeSpan KeepAlive = TimeSpan.FromSeconds(4);
        public TimeSpan PingInterval = TimeSpan.FromSeconds(10);
        // A side whose connection stays closed this long loses the match (the rival wins, rival_surrendered).
        public TimeSpan SurrenderTimeout = TimeSpan.FromSeconds(30);

        private readonly GameState _s;
        private readonly List<Connection> _connections = new List<Connection>();
        private readonly Dictionary<string, HashSet<Connection>> _channels = new Dictionary<string, HashSet<Connection>>();
        private readonly List<Waiting> _waiting = new List<Waiting>();
        private readonly Dictionary<string, MatchRoom> _matches = new Dictionary<string, MatchRoom>();
        private readonly HashSet<string> _requests = new HashSet<string>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private Timer _timer;
        private DateTime _nextPing;
        private int _nextSocketId;

        public Realtime(GameState state)
        {
            _s = state;
        }

        // The running matches (read under GameState.Sync).
        public IEnumerable<MatchRoom> Matches => _matches.Values;

        public void Map(WebApplication app)
        {
            app.UseWebSockets();
            app.Use(async (HttpContext ctx, Func<Task> next) =>
            {
                if (!ctx.Request.Path.StartsWithSegments("/socketcluster"))
                {
                    await next();
                    return;
                }
                if (!ctx.WebSockets.IsWebSocketRequest)
                {
                    ctx.Response.StatusCode = 400;
                    return;
                }
                using (var ws = await ctx.WebSockets.AcceptWebSocketAsync())
                {
                    await Serve(ws);
                }
            });
            app.Lifetime.ApplicationStopping.Register(Stop);
            _timer = new Timer(_ => Tick(), null, 100, 100);
        }

        // Closes every connection and stops the timers (the host calls it when it stops).
        public void Stop()
        {
            _timer?.Dispose();
            _stop.Cancel();
        }

        private async Task Serve(WebSocket ws)
        {
            Connection c;
            lock (_s.Sync)
            {
                c = new Connection((++_nextSocketId).ToString());
                _connections.Add(c);
            }
            var token = _stop.Token;
            var sending = Task.Run(async () =>
            {
                try
                {
                    await foreach (var text in c.Outgoing.ReadAllAsync(token))
                    {
                        await ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, token);
                    }
                }
                catch (Exception)
                {
                    // Closed or stopped: what is left unsent is dropped.
                }
            });
            var buffer = new byte[8192];
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    using (var message = new MemoryStream())
                    {
                        WebSocketReceiveResult r;
                        do
                        {
                            r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), token);
                            message.Write(buffer, 0, r.Count);
                        }
                        while (!r.EndOfMessage);
                        if (r.MessageType == WebSocketMessageType.Close)
                        {
                            break;
                        }
                        var text = Encoding.UTF8.GetString(message.ToArray());
                        lock (_s.Sync)
                        {
                            try
                            {
                                OnText(c, text);
                            }
                            catch (Exception e)
                            {
                                Console.Error.WriteLine("Realtime: " + e);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The client went away or the server stops.
            }
            lock (_s.Sync)
            {
                OnClosed(c);
            }
            await sending;
            if (ws.State == WebSocketState.Open || ws.State == WebSocketState.CloseReceived)
            {
                try
                {
                    using (var timeout = new CancellationTokenSource(1000))
                    {
                        await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", timeout.Token);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void OnText(Connection c, string text)
        {
            if (text == "#1")
            {
                c.Send("#2");
                return;
            }
            if (!text.StartsWith("{"))
            {
                return;
            }
            var frame = JObject.Parse(text);
            var name = (string)frame["event"];
            var cid = frame["cid"];
            var data = frame["data"];
            if (name == "#handshake")
            {
                Reply(c, cid, new JObject { ["id"] = c.Id, ["isAuthenticated"] = false, ["pingTimeout"] = 20000 });
                return;
            }
            var channel = (string)(data as JObject)?["channel"];
            if (name == "#subscribe" && channel != null)
            {
                if (!_channels.TryGetValue(channel, out var members))
                {
                    _channels[channel] = members = new HashSet<Connection>();
                }
                members.Add(c);
                c.Channels.Add(channel);
            }
            else if (name == "#unsubscribe" && channel != null)
            {
                Leave(c, channel);
            }
            else if (name == "#publish" && channel != null)
            {
                Publish(channel, data["data"]);
            }
            // Every emit is acknowledged (the game re-sends an unacknowledged one every 7 s), before its answer.
            Reply(c, cid, null);
            if (name != null && !name.StartsWith("#"))
            {
                OnEvent(c, name, data);
            }
        }

        private static void Reply(Connection c, JToken cid, JToken data)
        {
            if (cid != null && cid.Type != JTokenType.Null)
            {
                c.Send(new JObject { ["rid"] = cid.DeepClone(), ["error"] = null, ["data"] = data });
            }
        }

        // Sends {"event":"#publish","data":{"channel":C,"data":D}} to every subscriber of the channel.
        public void Publish(string channel, JToken data)
        {
            if (!_channels.TryGetValue(channel, out var members))
            {
                return;
            }
            var frame = PublishFrame(channel, data);
            foreach (var member in members)
            {
                member.Send(frame);
            }
        }

        private static JObject PublishFrame(string channel, JToken data) => new JObject
        {
            ["event"] = "#publish",
            ["data"] = new JObject { ["channel"] = channel, ["data"] = data?.DeepClone() },
        };

        // Publishes a turn step on the match's channel and keeps it in the match's history.
        private void PublishStep(MatchRoom m, JObject step)
        {
            m.Steps.Add(step);
            Publish(m.Id, step);
        }

        private static void ServerMessage(Connection c, string eventName, JToken data)
        {
            c?.Send(new JObject
            {
                ["event"] = "serverMessage",
                ["data"] = new JObject { ["eventName"] = eventName, ["data"] = data },
            });
        }

        private void Leave(Connection c, string channel)
        {
            c.Channels.Remove(channel);
            if (_channels.TryGetValue(channel, out var members))
            {
                members.Remove(c);
                if (members.Count == 0)
                {
                    _channels.Remove(channel);
                }
            }
        }

        private void OnClosed(Connection c)
        {
            c.Closed = true;
            c.Complete();
            _connections.Remove(c);
            foreach (var channel in c.Channels.ToList())
            {
                Leave(c, channel);
            }
            foreach (var side in _matches.Values.SelectMany(m => m.Sides).Where(x => x.Conn == c))
            {
                side.GoneSince = _s.Now;
            }
        }

        // The game's emits carry a JSON string of RealtimeServerManager.MessageStruct {userDeviceId, action, data, turn, matchId}.
        private void OnEvent(Connection c, string name, JToken data)
        {
            var msg = data?.Type == JTokenType.String ? JObject.Parse((string)data) : data as JObject;
            if (msg == null)
            {
                return;
            }
            var device = (string)msg["userDeviceId"];
            var body = msg["data"];
            if (name == "start")
            {
                Start(c, body as JObject ?? new JObject(), device, (string)msg["matchId"]);
                return;
            }
            if (name == "cancel")
            {
                device = (string)body?["device_id"] ?? device;
                _waiting.RemoveAll(x => x.Side.DeviceId == device);
                return;
            }
            var matchId = (string)msg["matchId"];
            var m = matchId != null && _matches.TryGetValue(matchId, out var byId) && byId.SideOf(device) != null
                ? byId
                : _matches.Values.LastOrDefault(x => x.SideOf(device) != null);
            var side = m?.SideOf(device);
            if (side == null)
            {
                return;
            }
            side.Conn = c;
            side.GoneSince = null;
            switch (name)
            {
                case "input":
                    Input(m, side, msg);
                    break;
                case "sticker":
                    foreach (var to in m.Sides)
                    {
                        ServerMessage(to.Conn, "sticker", body);
                    }
                    break;
                case "endturn":
                    EndTurn(m, side, (int?)msg["turn"] ?? 0, (string)body);
                    break;
                case "synchealth":
                    if (m.HealthTarget == side)
                    {
                        m.HealthTarget = null;
                        m.Turn = Math.Max(m.Turn, (int?)body?["turnNumber"] ?? 0);
                        Publish(m.Id, MatchRoom.Step(0, "HealthUpdate", healthData: msg));
                    }
                    break;
                case "end":
                    End(m, body as JObject ?? new JObject());
                    break;
            }
        }

        // "start" {device_id, scenario, requestId, abParam}: pairs with a waiting player of the same scenario, else waits.
        // A repeated one (a reconnect) carries the client's match id once its match began (MessageStruct.matchId).
        private void Start(Connection c, JObject d, string fallbackDevice, string matchId)
        {
            var device = (string)d["device_id"] ?? fallbackDevice;
            if (matchId != null && !(_matches.TryGetValue(matchId, out var running) && running.SideOf(device) != null))
            {
                // The client comes back to a match that ended meanwhile, or that this server never ran (it restarted):
                // RealtimeServerManager's "restart" takes it back to the menu.
                ServerMessage(c, "restart", null);
                return;
            }
            var player = _s.FindByDevice(device);
            if (player == null)
            {
                return;
            }
            var requestId = (string)d["requestId"] ?? Guid.NewGuid().ToString();
            if (!_requests.Add(device + "\n" + requestId))
            {
                // A reconnecting client repeats its request: its connection changes, and in a match it is sent the
                // match's turn steps again (the client plays only those above the last turn it saw).
                var repeated = _waiting.Select(x => x.Side).Concat(_matches.Values.SelectMany(m => m.Sides)).FirstOrDefault(x => x.DeviceId == device && x.RequestId == requestId);
                if (repeated != null)
                {
                    repeated.Conn = c;
                    repeated.GoneSince = null;
                    var match = _matches.Values.FirstOrDefault(m => m.Sides.Contains(repeated));
                    foreach (var step in match?.Steps ?? new List<JObject>())
                    {
                        c.Send(PublishFrame(match.Id, step));
                    }
                }
                return;
            }
            _waiting.RemoveAll(x => x.Side.DeviceId == device);
            // A new request leaves an unfinished match: that counts as giving it up.
            foreach (var old in _matches.Values.Where(x => x.SideOf(device) != null).ToList())
            {
                Finish(old, old.Other(old.SideOf(device)), true, old.SideOf(device));
            }
            var me = new MatchRoom.Side
            {
                DeviceId = device,
                RequestId = requestId,
                Player = player,
                Conn = c,
                Name = player.Name,
                Trophy = player.Trophy,
                Country = player.Country,
                Deck = new JObject
                {
                    ["grids"] = new JArray(player.Grids.Select(g => new JObject { ["user_card_id"] = g.UserCardId, ["x"] = g.X, ["y"] = g.Y })),
                    ["cards"] = _s.CardsView(player),
                },
            };
            var scenario = (string)d["scenario"] ?? "normal";
            var rival = _waiting.FirstOrDefault(x => x.Scenario == scenario && !x.Side.Conn.Closed);
            if (rival != null)
            {
                _waiting.Remove(rival);
                Begin(scenario, rival.Side, me);
                return;
            }
            _waiting.Add(new Waiting { Side = me, Scenario = scenario, Since = _s.Now });
        }

        // A robot rival: the seed's "robot" deck with fresh user card ids, the human's trophy.
        private MatchRoom.Side Robot(MatchRoom.Side human)
        {
            var template = (JObject)_s.Seed["robot"];
            var grids = new JArray();
            var cards = new JArray();
            foreach (var slot in template["deck"])
            {
                long id = _s.NewId();
                cards.Add(new JObject { ["ID"] = id, ["card"] = _s.Card((uint)slot["cardId"]).DeepClone(), ["degree"] = slot["degree"] ?? 1, ["number"] = 0 });
                grids.Add(new JObject { ["user_card_id"] = id, ["x"] = slot["x"], ["y"] = slot["y"] });
            }
            return new MatchRoom.Side
            {
                Name = (string)template["name"],
                Country = (string)template["country"],
                Trophy = human.Trophy,
                Deck = new JObject { ["grids"] = grids, ["cards"] = cards },
            };
        }

        private void Begin(string scenario, MatchRoom.Side left, MatchRoom.Side right)
        {
            var m = new MatchRoom(Guid.NewGuid().ToString("N"), scenario, left, right);
            m.Deadline = _s.Now + TurnTimeout + TurnGrace;
            m.NextKeepAlive = _s.Now + KeepAlive;
            _matches[m.Id] = m;
            foreach (var side in m.Sides.Where(x => x.Player != null))
            {
                MatchRewards.Charge(_s, scenario, side.Player);
                ServerMessage(side.Conn, "start", m.StartView(side));
            }
        }

        // An input from the side holding the turn (in a robot match the human's device plays both sides, so its
        // MessageStruct.turn must not be behind and the unit that fired, BulletOnlineData.cardId, must be of the side
        // holding the turn) becomes the next turn's step; both clients play it from the step. Any other is dropped.
        private void Input(MatchRoom m, MatchRoom.Side side, JObject msg)
        {
            var cardId = (string)(msg["data"] as JObject)?["cardId"];
            bool accepted = m.IsRobot ? ((int?)msg["turn"] ?? 0) >= m.Turn && m.Holder.Owns(cardId) : side == m.Holder;
            if (!accepted)
            {
                return;
            }
            m.Turn++;
            m.Deadline = _s.Now + TurnTimeout + TurnGrace;
            PublishStep(m, MatchRoom.Step(m.Turn, "input", msg));
        }

        // Both players send a hash of their state for each turn; when they differ, the left side is asked for its state.
        private void EndTurn(MatchRoom m, MatchRoom.Side side, int turn, string hash)
        {
            if (m.IsRobot || hash == null)
            {
                return;
            }
            if (!m.Hashes.TryGetValue(turn, out var hashes))
            {
                m.Hashes[turn] = hashes = new Dictionary<MatchRoom.Side, string>();
            }
            hashes[side] = hash;
            foreach (var old in m.Hashes.Keys.Where(t => t < turn - 4).ToList())
            {
                m.Hashes.Remove(old);
            }
            if (hashes.Count == 2)
            {
                m.Hashes.Remove(turn);
                if (hashes[m.Left] != hashes[m.Right])
                {
                    m.HealthTarget = m.Left;
                    Publish(m.Id, MatchRoom.Step(0, "HealthUpdateRequest", targetUserDeviceId: m.Left.DeviceId));
                }
            }
        }

        // EndMatchData {winner, looser, is_draw, match_id}: the first "end" decides; every human side is answered once.
        private void End(MatchRoom m, JObject d)
        {
            MatchRoom.Side winner = null;
            if (!((bool?)d["is_draw"] ?? false))
            {
                var loser = m.SideOf((string)d["looser"]);
                winner = m.SideOf((string)d["winner"]) ?? (loser != null ? m.Other(loser) : null);
            }
            Finish(m, winner, false, null);
        }

        // Applies the result to both human players and sends each (but the one who left) serverMessage "end".
        private void Finish(MatchRoom m, MatchRoom.Side winner, bool surrendered, MatchRoom.Side quitter)
        {
            _matches.Remove(m.Id);
            foreach (var side in m.Sides.Where(x => x.Player != null))
            {
                int outcome = winner == null ? 0 : winner == side ? 1 : -1;
                var answer = MatchRewards.Apply(_s, m.Scenario, side.Player, outcome);
                answer["rival_surrendered"] = surrendered && outcome > 0;
                if (side != quitter)
                {
                    ServerMessage(side.Conn, "end", answer);
                }
            }
        }

        private void Tick()
        {
            lock (_s.Sync)
            {
                try
                {
                    var now = _s.Now;
                    foreach (var w in _waiting.ToList())
                    {
                        if (now - w.Since >= RobotWait && !w.Side.Conn.Closed)
                        {
                            _waiting.Remove(w);
                            Begin(w.Scenario, w.Side, Robot(w.Side));
                        }
                        else if (now - w.Since >= SurrenderTimeout && w.Side.Conn.Closed)
                        {
                            _waiting.Remove(w);
                        }
                    }
                    foreach (var m in _matches.Values.ToList())
                    {
                        var gone = m.Sides.FirstOrDefault(x => x.GoneSince.HasValue && now - x.GoneSince.Value >= SurrenderTimeout);
                        if (gone != null)
                        {
                            Finish(m, m.Other(gone), true, gone);
                        }
                        else if (now >= m.Deadline)
                        {
                            // The turn ran out without a shot: a step without input moves both clients on.
                            m.Turn++;
                            m.Deadline = now + TurnTimeout + TurnGrace;
                            m.NextKeepAlive = now + KeepAlive;
                            PublishStep(m, MatchRoom.Step(m.Turn, "timeout"));
                        }
                        else if (now >= m.NextKeepAlive)
                        {
                            m.NextKeepAlive = now + KeepAlive;
                            Publish(m.Id, MatchRoom.Step(0, "keepalive"));
                        }
                    }
                    if (now >= _nextPing)
                    {
                        _nextPing = now + PingInterval;
                        foreach (var c in _connections)
                        {
                            c.Send("#1");
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Realtime: " + e);
                }
            }
        }

        private sealed class Waiting
        {
            public MatchRoom.Side Side;
            public string Scenario;
            public DateTime Since;
        }

        // One websocket client; Send queues a text frame (never blocks), a loop writes them in order.
        public sealed class Connection
        {
            private readonly System.Threading.Channels.Channel<string> _out = System.Threading.Channels.Channel.CreateUnbounded<string>();

            internal Connection(string id)
            {
                Id = id;
            }

            // The socket id answered in the handshake.
            public string Id { get; }
            public bool Closed { get; internal set; }
            internal HashSet<string> Channels { get; } = new HashSet<string>();
            internal System.Threading.Channels.ChannelReader<string> Outgoing => _out.Reader;

            public void Send(string text) => _out.Writer.TryWrite(text);

            public void Send(JObject frame) => Send(frame.ToString(Formatting.None));

            internal void Complete() => _out.Writer.TryComplete();
        }
    }
}
