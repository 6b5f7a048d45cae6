/*
 * Starts and cancels an online match search over a realtime web socket. Request marks the match as
 * online, stores the chosen scenario, clears the previous match id and opens the socket. Once the
 * socket is open it sends a "start" message and registers an on-open handler. That handler resends
 * "start" and, once a match id is known, subscribes to that match's channel. Channel messages are
 * handed to RealtimeServerManager.OnStep on Unity's fixed-update thread. CancelRequest sends
 * "cancel" and, after the send callback, closes the socket and returns to the previous page.
 */
using Server;
using Server.MagicNode;
using SuperSocket.ClientEngine;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Server.MagicNode.Authentication;

public class MatchMakingManager : MonoBehaviour {

    [SerializeField] UILabel requestLabel;
    [SerializeField] GameObject backButton;
    [SerializeField] GameObject _cancelGo;

    /// <summary>
    /// Resets the search panel each time it is shown: the search text is set, the back button is
    /// hidden, and the cancel button is shown only outside tutorial mode.
    /// </summary>
    void OnEnable() {
        requestLabel.text = Localization.Get("searchOnline");
        NGUITools.SetActive(backButton, false);
        if (GameConstants.TutorialMode) {
            NGUITools.SetActive(_cancelGo, false);
        }
        else {
            NGUITools.SetActive(_cancelGo, true);
        }
    }

    public struct MatchStruct {
        public string device_id;
        public string scenario;
        public string requestId;
        public string abParam;
    }
    struct CancelStruct {
        public string device_id;
    }

    public void Request(string matchName) {

        MatchManager.ONLINE = true;
        GlobalManager.Instance.matchName = matchName;
        // The last match's id is dropped; the new one comes with the server's "start".
        MatchManager.MATCH_ID = null;

        // An empty handler replaces whatever callback an earlier request left on the manager.
        RealtimeServerManager.Instance.OnSendRequestAgian = () => {
        };

        RealtimeServerManager.Instance.StartWebSocket(() => {
            var startData = new MatchStruct {
                device_id = RequestManager.authenticate(ServerManager.Instance.deviceId, "admin"),
                scenario = matchName,
                requestId = Guid.NewGuid().ToString(),
                abParam = "admin"
            };
            RealtimeServerManager.Instance.Send("start", startData);

            // startData is captured by this handler, so every resend carries the same requestId as
            // the first "start" message.
            RealtimeServerManager.Instance.SetOnOpenWebSocket(() => {
                RealtimeServerManager.Instance.Send("start", startData);
                // Before the match starts there is no match channel yet.
                if (MatchManager.MATCH_ID == null) {
                    return;
                }
                var channel = RealtimeServerManager.Instance.WebSocket.socketManager.socket.CreateChannel(MatchManager.MATCH_ID);
                channel.Subscribe();
                channel.OnMessage((channelName, data) => {
                    UnityThread.executeInFixedUpdate(() => {
                        RealtimeServerManager.Instance.OnStep(data.ToString());
                    });
                });
            });
        });
    }

    public void CancelRequest(GameObject show, GameObject close) {

        var cancelData = new CancelStruct {
            device_id = RequestManager.authenticate(ServerManager.Instance.deviceId, "admin"),
        };

        RealtimeServerManager.Instance.Send("cancel", cancelData, () => {
            UnityThread.executeInFixedUpdate(() => {
                RealtimeServerManager.Instance.CloseWebSocket();
                MainMenuUI.MainManager.Instance.BackPage(show, close);
            });
        });
    }

}
