/*
 * Offers a WebSocket-style object with OnOpen, OnMessage, OnClosed and error callbacks on top of
 * the shared SocketManager. The constructor points the manager at the given URI, and Open connects
 * and converts its callbacks: opening runs on the FixedUpdate dispatcher, hides the wifi dialog
 * and replays LastMatchRequest, a disconnect shows the wifi dialog and reports close code 1, and
 * server messages are rewrapped as MessageStruct JSON. Send parses an outgoing MessageStruct,
 * emits it under its action name and sends it again each time a 7-second timeout passes without an
 * acknowledgement.
 */
using UnityEngine;
using System;
using ScClient;
using Newtonsoft.Json;
using SuperSocket.ClientEngine;

namespace SocketClusterServer
{
    public class WebSocket
    {
        public SocketManager socketManager;
        /// <summary>
        /// Run after every successful connect, so a pending match request can be sent again after a
        /// reconnect.
        /// </summary>
        public Action LastMatchRequest = () => { };

        public Action<WebSocket> OnOpen = (WebSocket w) => { };
        public Action<WebSocket, string> OnMessage = (WebSocket w, string s) => { };
        public Action<WebSocket, byte[]> OnBinary = (WebSocket w, byte[] b) => { };
        public Action<WebSocket, ushort, string> OnClosed = (WebSocket w, ushort u, string s) => { };
        public Action<WebSocket, Exception> OnError = (WebSocket w, Exception e) => { };
        public Action<WebSocket, string> OnErrorDesc = (WebSocket w, string e) => { };
        /// <summary>
        /// The manager is captured once; the URI is applied only if SocketManager.instance already
        /// exists at construction.
        /// </summary>
        public WebSocket(Uri uri)
        {
            socketManager = SocketManager.instance;
            if (socketManager != null)
            {
                socketManager.url = uri.ToString();
            }
        }

        public void Open()
        {
            socketManager.Connect(() =>
            {
                UnityThread.executeInFixedUpdate(() =>
                {
                    OnOpen.Invoke(this);
                    DialogBox.Instance.CloseWifi();
                    LastMatchRequest.Invoke();
                });
            }, () =>
            {
                Debug.Log("Disconnect");
                UnityThread.executeInFixedUpdate(() =>
                {
                    DialogBox.Instance.ShowWifi();
                });
                // OnClosed is invoked straight from the disconnect callback, while the wifi dialog
                // is queued onto the dispatcher.
                OnClosed.Invoke(this, 1, "Closed");
            }, (error) =>
            {
                OnErrorDesc.Invoke(this, error);
            }, (message) =>
            {
                // Server messages are re-encoded as {action, data} JSON so OnMessage receives the
                // same shape that Send accepts.
                RealtimeServerManager.MessageStruct wrapped = new RealtimeServerManager.MessageStruct
                {
                    action = message.eventName,
                    data = message.data
                };
                OnMessage.Invoke(this, JsonConvert.SerializeObject(wrapped));
            });
        }

        public void Close()
        {
            if (socketManager != null)
            {
                socketManager.Close();
            }
        }

        public void Send(string data, Action success = null)
        {
            // Captured by both closures; the delivery callback sets it after a successful
            // acknowledgement.
            bool delivered = false;
            RealtimeServerManager.MessageStruct message = JsonConvert.DeserializeObject<RealtimeServerManager.MessageStruct>(data);
            socketManager.SendEvent(
                message.action,
                JsonConvert.SerializeObject(message),
                (response) =>
                {
                    if (success != null)
                    {
                        success();
                    }
                },
                (error) =>
                {
                    OnErrorDesc.Invoke(this, error);
                },
                () =>
                {
                    //send again
                    if (!delivered)
                    {
                        // Each resend registers a new request with a new 7-second timer. Because
                        // the old request's entry has been removed, a late acknowledgement to it
                        // is ignored.
                        Send(data, success);
                        OnErrorDesc.Invoke(this, "Event time out: " + message.action);
                    }
                },
                7f,
                () =>
                {
                    delivered = true;
                });
        }
    }
}
