// Stand-in for ScClient.Socket (SocketCluster .NET client): a SocketCluster client over WebSocket4Net (JSON frames, acks, channels, pings, reconnect).
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SuperSocket.ClientEngine;
using WebSocket4Net;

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
        IBasicListener _basicListener;
        ReconnectStrategy _strategy;
        WebSocket4Net.WebSocket _ws;
        Timer _reconnectTimer;
        long _cid;
        int _attempts;
        bool _userClosed;
        string _authToken;

        public Socket(string url)
        {
            _url = url;
        }

        public void SetListerner(IBasicListener listener)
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
            WebSocket4Net.WebSocket ws;
            lock (_lock)
            {
                _userClosed = true;
                _reconnectTimer?.Dispose();
                _reconnectTimer = null;
                ws = _ws;
                _ws = null;
                _acks.Clear();
            }
            if (ws != null && (ws.State == WebSocketState.Open || ws.State == WebSocketState.Connecting))
            {
                ws.Close();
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
                if (_ws == null || _ws.State != WebSocketState.Open)
                {
                    return;
                }
                long cid = ++_cid;
                frame["cid"] = cid;
                if (ack != null)
                {
                    _acks[cid] = new KeyValuePair<string, Ackcall>(eventName, ack);
                }
                _ws.Send(frame.ToString(Formatting.None));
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
            WebSocket4Net.WebSocket old = _ws;
            if (old != null && old.State == WebSocketState.Open)
            {
                _ws = null;
                old.Close();
            }
            var ws = new WebSocket4Net.WebSocket(_url, "", WebSocketVersion.Rfc6455);
            _ws = ws;
            bool opened = false;
            bool ended = false;
            ws.Opened += (s, e) =>
            {
                lock (_lock)
                {
                    if (_ws != ws)
                    {
                        return;
                    }
                    opened = true;
                    _attempts = 0;
                    _cid = 1;
                    _acks.Clear();
                }
                var handshake = new JObject
                {
                    ["event"] = "#handshake",
                    ["data"] = new JObject { ["authToken"] = _authToken },
                    ["cid"] = 1
                };
                ws.Send(handshake.ToString(Formatting.None));
                _basicListener?.OnConnected(this);
            };
            ws.MessageReceived += (s, e) => OnFrame(ws, e.Message);
            ws.Error += (s, e) =>
            {
                if (_ws == ws)
                {
                    _basicListener?.OnConnectError(this, e);
                }
                Ended(ws, opened, ref ended);
            };
            ws.Closed += (s, e) => Ended(ws, opened, ref ended);
            ws.Open();
        }

        // Called once per underlying connection when it fails or closes: tells the listener and
        // schedules a reconnect unless the caller closed the socket.
        void Ended(WebSocket4Net.WebSocket ws, bool opened, ref bool ended)
        {
            lock (_lock)
            {
                if (ended || _ws != ws || _userClosed)
                {
                    ended = true;
                    return;
                }
                ended = true;
                _acks.Clear();
                _ws = null;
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

        void OnFrame(WebSocket4Net.WebSocket ws, string message)
        {
            if (message == "#1")
            {
                ws.Send("#2");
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
