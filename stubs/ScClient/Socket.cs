// Stand-in for ScClient.Socket (SocketCluster .NET client): a SocketCluster client over .NET's ClientWebSocket (JSON frames, acks, channels, pings, reconnect).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ScClient
{
    public class Socket
    {
        public delegate void Listener(string name, object data);

        public delegate void Ackcall(string name, object error, object data);

        readonly object _lock = new object();
        readonly string _url;
        readonly Dictionary<string, Listener> _listeners = new Dictionary<string, Listener>();
        readonly Dictionary<long, KeyValuePair<string, Ackcall>> _acks = new Dictionary<long, KeyValuePair<string, Ackcall>>();
        readonly Dictionary<string, Channel> _channels = new Dictionary<string, Channel>();
        BasicListener _basicListener;
        ReconnectStrategy _strategy;
        ClientWebSocket _ws;
        bool _opened;
        Task _sending = Task.CompletedTask;
        Timer _reconnectTimer;
        long _cid;
        int _attempts;
        bool _userClosed;
        string _authToken;

        public Socket(string url)
        {
            _url = url;
        }

        public void SetListerner(BasicListener listener)
        {
            _basicListener = listener;
        }

        public void SetReconnectStrategy(ReconnectStrategy strategy)
        {
            _strategy = strategy;
        }

        public void Connect()
        {
            lock (_lock)
            {
                _userClosed = false;
                _attempts = 0;
                Open();
            }
        }

        public void Disconnect()
        {
            lock (_lock)
            {
                _userClosed = true;
                _reconnectTimer?.Dispose();
                _reconnectTimer = null;
                Close();
                _acks.Clear();
            }
        }

        public void On(string eventName, Listener listener)
        {
            lock (_lock)
            {
                _listeners[eventName] = listener;
            }
        }

        public void Emit(string eventName, object data, Ackcall ack)
        {
            var frame = new JObject { ["event"] = eventName, ["data"] = data == null ? null : JToken.FromObject(data) };
            lock (_lock)
            {
                // Like a closed socket, a socket that is not open drops the event; no ack will come.
                if (_ws == null || !_opened)
                {
                    return;
                }
                long cid = ++_cid;
                frame["cid"] = cid;
                if (ack != null)
                {
                    _acks[cid] = new KeyValuePair<string, Ackcall>(eventName, ack);
                }
                Send(_ws, frame.ToString(Formatting.None));
            }
        }

        public Channel CreateChannel(string name)
        {
            lock (_lock)
            {
                if (!_channels.TryGetValue(name, out Channel channel))
                {
                    channel = new Channel(this, name);
                    _channels[name] = channel;
                }
                return channel;
            }
        }

        void Open()
        {
            Close();
            var ws = new ClientWebSocket();
            _ws = ws;
            _opened = false;
            _sending = Task.CompletedTask;
            Task.Run(() => Run(ws));
        }

        // One underlying connection: opens it (an open that has not completed in 10 s fails), sends the
        // handshake, then reads its frames until it closes or fails.
        async Task Run(ClientWebSocket ws)
        {
            bool opened = false;
            try
            {
                using (var timeout = new CancellationTokenSource(10000))
                {
                    await ws.ConnectAsync(new Uri(_url), timeout.Token);
                }
                lock (_lock)
                {
                    if (_ws == ws)
                    {
                        opened = true;
                        _opened = true;
                        _attempts = 0;
                        _cid = 1;
                        _acks.Clear();
                        var handshake = new JObject
                        {
                            ["event"] = "#handshake",
                            ["data"] = new JObject { ["authToken"] = _authToken },
                            ["cid"] = 1
                        };
                        Send(ws, handshake.ToString(Formatting.None));
                    }
                }
                if (opened)
                {
                    _basicListener?.OnConnected(this);
                    var buffer = new byte[8192];
                    var message = new MemoryStream();
                    while (true)
                    {
                        WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                        if (r.MessageType == WebSocketMessageType.Close)
                        {
                            break;
                        }
                        message.Write(buffer, 0, r.Count);
                        if (r.EndOfMessage)
                        {
                            OnFrame(ws, Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                            message.SetLength(0);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (_ws == ws)
                {
                    _basicListener?.OnConnectError(this, new SuperSocket.ClientEngine.ErrorEventArgs(e));
                }
            }
            ws.Abort();
            ws.Dispose();
            Ended(ws, opened);
        }

        // Called once per underlying connection when it fails or closes: tells the listener and
        // schedules a reconnect unless the caller closed the socket.
        void Ended(ClientWebSocket ws, bool opened)
        {
            lock (_lock)
            {
                if (_ws != ws || _userClosed)
                {
                    return;
                }
                _acks.Clear();
                _ws = null;
                _opened = false;
                if (_strategy != null && _attempts < _strategy.maxAttempts)
                {
                    _attempts++;
                    _reconnectTimer?.Dispose();
                    _reconnectTimer = new Timer(_ =>
                    {
                        lock (_lock)
                        {
                            if (!_userClosed && _ws == null)
                            {
                                Open();
                            }
                        }
                    }, null, _strategy.intervalMilliseconds, Timeout.Infinite);
                }
            }
            if (opened)
            {
                _basicListener?.OnDisconnected(this);
            }
        }

        // Ends the current connection (called under the lock): a close frame after what is queued
        // to send, or at once while it is still opening.
        void Close()
        {
            ClientWebSocket ws = _ws;
            if (ws == null)
            {
                return;
            }
            _ws = null;
            if (_opened)
            {
                _opened = false;
                _sending = After(_sending, async () =>
                {
                    try
                    {
                        await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    }
                    finally
                    {
                        ws.Abort();
                    }
                });
            }
            else
            {
                ws.Abort();
            }
        }

        // Queues a text frame on the connection, if it is still the current one: a websocket sends
        // one frame at a time.
        void Send(ClientWebSocket ws, string text)
        {
            lock (_lock)
            {
                if (_ws == ws)
                {
                    _sending = After(_sending, () => ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None));
                }
            }
        }

        static async Task After(Task before, Func<Task> send)
        {
            await before;
            try
            {
                await send();
            }
            catch (Exception)
            {
                // The connection closed or failed: its end is handled by its reader.
            }
        }

        void OnFrame(ClientWebSocket ws, string message)
        {
            if (message == "#1")
            {
                Send(ws, "#2");
                return;
            }
            JObject frame;
            try
            {
                frame = JObject.Parse(message);
            }
            catch (JsonException)
            {
                return;
            }
            JToken data = Value(frame["data"]);
            if (frame["rid"] != null)
            {
                long rid = frame.Value<long>("rid");
                if (rid == 1)
                {
                    // The handshake is always cid 1 on a fresh connection; emits count from 2.
                    bool authenticated = data is JObject handshake && handshake.Value<bool?>("isAuthenticated") == true;
                    _basicListener?.OnAuthentication(this, authenticated);
                    Resubscribe();
                    return;
                }
                KeyValuePair<string, Ackcall> ack;
                lock (_lock)
                {
                    if (!_acks.TryGetValue(rid, out ack))
                    {
                        return;
                    }
                    _acks.Remove(rid);
                }
                ack.Value(ack.Key, Value(frame["error"]), data);
                return;
            }
            string eventName = frame.Value<string>("event");
            if (eventName == "#publish")
            {
                if (data is JObject publish)
                {
                    Channel channel;
                    lock (_lock)
                    {
                        _channels.TryGetValue(publish.Value<string>("channel") ?? "", out channel);
                    }
                    channel?.Deliver(Value(publish["data"]));
                }
            }
            else if (eventName == "#setAuthToken")
            {
                _authToken = (data as JObject)?.Value<string>("token");
                _basicListener?.OnSetAuthToken(_authToken, this);
            }
            else if (eventName != null)
            {
                // A #removeAuthToken event takes this branch and reaches any listener for that
                // name while the stored token stays, whereas the SocketCluster .NET client treats
                // that event as clearing its auth token.
                Listener listener;
                lock (_lock)
                {
                    _listeners.TryGetValue(eventName, out listener);
                }
                listener?.Invoke(eventName, data);
            }
        }

        void Resubscribe()
        {
            var subscribed = new List<Channel>();
            lock (_lock)
            {
                foreach (Channel channel in _channels.Values)
                {
                    if (channel.subscribed)
                    {
                        subscribed.Add(channel);
                    }
                }
            }
            foreach (Channel channel in subscribed)
            {
                channel.Subscribe();
            }
        }

        static JToken Value(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? null : token;
        }

        public class Channel
        {
            readonly Socket _socket;
            readonly string _name;
            Listener _onMessage;
            internal bool subscribed;

            internal Channel(Socket socket, string name)
            {
                _socket = socket;
                _name = name;
            }

            public void Subscribe()
            {
                subscribed = true;
                _socket.Emit("#subscribe", new JObject { ["channel"] = _name }, null);
            }

            public void OnMessage(Listener listener)
            {
                _onMessage = listener;
            }

            internal void Deliver(object data)
            {
                _onMessage?.Invoke(_name, data);
            }
        }
    }
}
