/*
 * Keeps one SocketCluster client connection and sends events that expect an acknowledgement, with
 * a timeout for each request. Each send registers a GUID with its remaining seconds and timeout
 * action; FixedUpdate counts these down and fires expired actions, while an acknowledgement
 * removes the entry first, so the response or error handlers and the timeout action never both run
 * for one request. "serverMessage" events are converted to SocketMessage and passed to the main
 * thread through UnityThread. life grows with fixed time, and CheckVisibility runs background
 * timers that close the socket when life stops advancing. Start creates the timeout tables, so
 * sends must come after it.
 */
using SuperSocket.ClientEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace SocketClusterServer
{
    public class SocketManager : MonoBehaviour, ScClient.BasicListener
    {
        /// <summary>
        /// The single live manager, set by the first Awake and kept across scene loads.
        /// </summary>
        public static SocketManager instance;

        public string url = "ws://localhost:8000/socketcluster/";
        public bool debug;

        public ScClient.Socket socket;
        bool connected;
        /// <summary>
        /// Request ID to seconds left before its timeout action fires.
        /// </summary>
        Dictionary<string, float> timeOutChecks;
        /// <summary>
        /// Request ID to the action run on timeout; a null action is allowed and skipped.
        /// </summary>
        Dictionary<string, Action> timeOutActions;
        System.Action onSocketConnected;
        System.Action onSocketDisconnected;
        Action<string> onSocketError = (x) => { print("Socket error: " + x); };
        /// <summary>
        /// Starts as a no-op so SetServerMessageListener can add to it and the message handler
        /// always has a delegate to call.
        /// </summary>
        Action<SocketMessage> onSocketMessage = (x) => { };
        /// <summary>
        /// Seconds of FixedUpdate time since the last CheckVisibility reset, compared by the
        /// watchdog timers.
        /// </summary>
        float life = 0;
        Timer snapshotTimer;
        Timer checkTimer;
        private void Awake()
        {
            if (instance == null)
            {
                // The first manager persists across scenes and any later copy destroys its own
                // game object.
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
            // Prepares the dispatcher that executeInFixedUpdate uses to run socket-thread
            // callbacks on the main thread.
            UnityThread.initUnityThread();
        }

        void Start()
        {
            timeOutChecks = new Dictionary<string, float>();
            timeOutActions = new Dictionary<string, Action>();
        }

        public void Connect(Action onSocketConnected, Action onSocketDisconnected, Action<string> onSocketError, Action<SocketMessage> onSocketMessage)
        {
            this.onSocketConnected = onSocketConnected;
            this.onSocketDisconnected = onSocketDisconnected;
            this.onSocketError = onSocketError;
            // A null message listener keeps the existing one, including listeners added through
            // SetServerMessageListener.
            if (onSocketMessage != null)
            {
                this.onSocketMessage = onSocketMessage;
            }
            // The earlier socket is closed, so it does not keep reconnecting into this listener.
            Close();
            socket = new ScClient.Socket(url);
            socket.SetListerner(this);
            // Lets the client retry a lost connection up to 200 times before giving up.
            socket.SetReconnectStrategy(new ScClient.ReconnectStrategy().SetMaxAttempts(200));
            Debuger("Connecting to: " + url);
            socket.Connect();
            // The payload is serialized and deserialized again to turn the client's untyped data
            // into a SocketMessage.
            socket.On("serverMessage", (eventName, data) =>
            {
                
                Debuger("On server message: " + Newtonsoft.Json.JsonConvert.SerializeObject(data));
                SocketMessage sm = Newtonsoft.Json.JsonConvert.DeserializeObject<SocketMessage>(Newtonsoft.Json.JsonConvert.SerializeObject(data));
                if (this.onSocketMessage != null)
                {
                    // Delivered in FixedUpdate because the event arrives on the socket's own
                    // thread.
                    UnityThread.executeInFixedUpdate(() =>
                    {
                        this.onSocketMessage(sm);
                    });
                }
            });
            // Each connect restarts the watchdog with life reset to zero.
            CheckVisibility();
        }

        public void SetServerMessageListener(System.Action<SocketMessage> onSocketMessage)
        {
            // Adds to the current listeners; a later Connect with a non-null listener replaces
            // them all.
            this.onSocketMessage += onSocketMessage;
        }

        void FixedUpdate()
        {
            // Keys are copied first because expired entries are removed while looping. Acks remove
            // entries from the socket's thread, so the tables are locked.
            lock (timeOutChecks)
            foreach (var key in timeOutChecks.Keys.ToArray())
            {
                // Times are in seconds, so a timeout of 7 expires after about 7 seconds of fixed
                // steps.
                timeOutChecks[key] -= Time.fixedDeltaTime;
                if (timeOutChecks[key] <= 0f)
                {
                    //when a timeout happens
                    if (timeOutActions[key] != null)
                    {
                        timeOutActions[key]();
                    }
                    // Removed after the action runs; the lock is held throughout, so an
                    // acknowledgement arriving meanwhile waits and then finds no entry.
                    RemoveTimeOut(key);
                }
            }
            // Advances only while FixedUpdate runs, which is what the watchdog checks.
            life += Time.fixedDeltaTime;
        }

        /// <summary>
        /// Every 23 seconds the snapshot timer records life and starts a check timer that fires 20
        /// seconds later. If life still equals the recorded value, no fixed step ran in between, so
        /// the socket is closed and snapshots stop. Example: a snapshot of 23.0 followed 20 seconds
        /// later by a life of about 43 means the loop is running and nothing happens. The check
        /// timer disposes itself after its first tick.
        /// </summary>
        public void CheckVisibility()
        {
            life = 0;
            if (snapshotTimer != null)
            {
                // Earlier timers are disposed so a restarted watchdog does not run next to an old
                // one.
                snapshotTimer.Dispose();
            }
            if (checkTimer != null)
            {
                checkTimer.Dispose();
            }
            new Thread(new ThreadStart(
                ()=> 
                {
                    snapshotTimer = new Timer((state) =>
                    {
                        float lastLife = life;
                        checkTimer = new Timer((snapshot) =>
                        {
                            if (life == (float)snapshot)
                            {
                                Close();
                                snapshotTimer.Dispose();
                            }
                            checkTimer.Dispose();
                        }, lastLife, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(20));
                    }, null, TimeSpan.FromSeconds(23), TimeSpan.FromSeconds(23));
                }
            )).Start();
            
        }

        /// <summary>
        /// Returns true only for the first caller to remove the ID. Acknowledgement handlers use
        /// this to claim a request, so a late acknowledgement after a timeout is ignored.
        /// </summary>
        public bool RemoveTimeOut(string reqId)
        {
            lock (timeOutChecks)
            if (timeOutChecks.ContainsKey(reqId))
            {
                timeOutChecks.Remove(reqId);
                timeOutActions.Remove(reqId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the method name to the caller's dictionary, so passing one that already holds
        /// "MethodName" makes Dictionary.Add throw.
        /// </summary>
        public void CallApiMethod(string methodName, Dictionary<string, object> inputs, Action<SocketResponse> onResponse, Action<string> onError, System.Action onTimeOut, float timeOut)
        {
            if (inputs is null)
            {
                inputs = new Dictionary<string, object>();
            }
            inputs.Add("MethodName", methodName);
            SendEvent("callMethod", inputs, onResponse, onError, onTimeOut, timeOut);
        }

        public void SendEvent(string name, Dictionary<string, object> inputs, Action<SocketResponse> onResponse, Action<string> onError, System.Action onTimeOut, float timeOut, System.Action delivery = null)
        {
            if (inputs is null)
            {
                inputs = new Dictionary<string, object>();
            }
            // A fresh GUID keys this request's timeout entry, and the acknowledgement closure
            // captures it.
            var reqId = Guid.NewGuid().ToString();
            // Registered before Emit so that even a fast acknowledgement finds its entry.
            lock (timeOutChecks)
            {
                timeOutChecks.Add(reqId, timeOut);
                timeOutActions.Add(reqId, onTimeOut);
            }
            Debuger("Event sent, name: " + name + ", input: " + Newtonsoft.Json.JsonConvert.SerializeObject(inputs));
            socket.Emit(name, inputs,
                (eventName, error, data) =>
                {
                    Debuger("Event response, name: " + name + ", data: " + Newtonsoft.Json.JsonConvert.SerializeObject(data));
                    if (RemoveTimeOut(reqId))
                    {
                        if (error is null)
                        {
                            if (onResponse != null)
                            {
                                // The acknowledgement data is parsed as SocketResponse, and
                                // delivery runs after onResponse.
                                onResponse(Newtonsoft.Json.JsonConvert.DeserializeObject<SocketResponse>(data.ToString()));
                            }
                            if (delivery != null)
                            {
                                delivery();
                            }
                        }
                        else
                        {
                            if (onError != null)
                            {
                                onError(error.ToString());
                            }
                        }
                    }
                });
        }
        /// <summary>
        /// Same flow as the dictionary overload, but the input is sent as a string and onResponse
        /// receives null instead of parsed data.
        /// </summary>
        public void SendEvent(string name, string input, Action<SocketResponse> onResponse, Action<string> onError, System.Action onTimeOut, float timeOut, System.Action delivery = null)
        {
            var reqId = Guid.NewGuid().ToString();
            lock (timeOutChecks)
            {
                timeOutChecks.Add(reqId, timeOut);
                timeOutActions.Add(reqId, onTimeOut);
            }
            Debuger("Event sent, name: " + name + ", input: " + input);
            socket.Emit(name, input,
                (eventName, error, data) =>
                {
                    Debuger("Event response, name: " + name + ", data: " + Newtonsoft.Json.JsonConvert.SerializeObject(data));
                    if (RemoveTimeOut(reqId))
                    {
                        if (error is null)
                        {
                            if (onResponse != null)
                            {
                                onResponse(null);
                            }
                            if (delivery != null)
                            {
                                delivery();
                            }
                        }
                        else
                        {
                            if (onError != null)
                            {
                                onError(error.ToString());
                            }
                        }
                    }
                });
        }
        #region BasicListener implementation
        /// <summary>
        /// The remaining listener callbacks are invoked on whatever thread the client raises them;
        /// callers that touch Unity objects dispatch themselves.
        /// </summary>
        public void OnAuthentication(ScClient.Socket socket, bool status)
        {
            Debuger("OnAuthentication");
        }

        public void OnConnectError(ScClient.Socket socket, ErrorEventArgs e)
        {
            onSocketError(e.Exception.ToString());
            Debuger("On socket error: " + e.Exception.ToString());
        }

        public void OnConnected(ScClient.Socket socket)
        {
            // connected is set here and in OnDisconnected and is not read in this class.
            connected = true;
            Debuger("Connected successfully to: " + url);
            onSocketConnected();
        }

        public void OnDisconnected(ScClient.Socket socket)
        {
            connected = false;
            Debuger("OnDisconnected from: " + url);
            onSocketDisconnected();
        }

        public void OnSetAuthToken(string token, ScClient.Socket socket)
        {
            Debuger("OnSetAuthToken");
        }

        #endregion
        /// <summary>
        /// Disconnects but keeps the socket object; the next Connect closes it again and creates a
        /// new one.
        /// </summary>
        public void Close()
        {
            if (socket != null)
            {
                socket.Disconnect();
            }
        }
        /// <summary>
        /// Prints only when debug is set on the component.
        /// </summary>
        void Debuger(object message)
        {
            if (debug)
            {
                print(message);
            }
        }
    }
}
