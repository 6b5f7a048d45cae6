/*
 * Runs the realtime match connection. Start builds a SocketClusterServer WebSocket for _uri,
 * attaches its event handlers and installs the match-start handler. Incoming messages are parsed
 * into MessageStruct and dispatched by action to handler delegates, which are no-ops until
 * OnStartMatch and OnJoinMatch replace them. A start message stores the match data, switches to
 * the match view and subscribes to a channel named by the match id, whose messages reach OnStep
 * through UnityThread. Send wraps outgoing data with the device id, turn number and match id.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using Server;
using System.Collections.Generic;
using SocketClusterServer;

public class RealtimeServerManager : MonoBehaviour {

	/// <summary>
	/// Shape of the start message's data, filled by Json.NET by field name.
	/// </summary>
	public struct MatchDataStruct {
		public int					status_code;
		public string 				match_id;
		public SelfDeckStruct 		self;
		public string				position;
		public OpponentDeckStruct 	rival;
	}
	
	public struct SelfDeckStruct {
		public List<Deck> 			grids;
		public List<UserCard>		cards;
	}

	public struct OpponentDeckStruct {
		public string 		name;
		public int			trophy;
		public bool			is_robot;
		public SelfDeckStruct deck;
		public string		country;
	}

	/// <summary>
	/// Envelope for messages in both directions; data stays an untyped object so each action can
	/// carry its own payload.
	/// </summary>
	public class MessageStruct {
		public string userDeviceId;
		public string action;
		public object data;
		public int turn;
		public string matchId;
	}

	[SerializeField]
	private string 				_uri;

	private MatchDataStruct 	_matchData;
	public MatchDataStruct MatchData {
		get { return _matchData; }
		set { _matchData = value; }
	}

	private SocketClusterServer.WebSocket 				_webSocket;
	public SocketClusterServer.WebSocket WebSocket {
		get { return _webSocket; }
	}

	public System.Action OnSendRequestAgian;

	private static RealtimeServerManager _instance;
	public static RealtimeServerManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<RealtimeServerManager> ();
			}

			return _instance;
		}
	}

	private RealtimeServerManager () {
		_instance = this;
	}

	private Action 				_onOpenWebSocket = () => {};

	private Action<string> 		_onStart = (data) => {};

	public Action<string>		OnStep = (data) => {};

	private Action<string>		_onEnd = (data) => {};

	private Action<string> 		_onTurn = (data) => {};

	private Action<string> 		_onSticker = (data) => {};

	private Action<string>		_onChangeTurn = (data) => {};


	#region Unity Event

	private void Start () {
		_webSocket = new SocketClusterServer.WebSocket(new Uri(_uri));
		_webSocket.OnOpen += OnWebSocketOpen;
		// The value OnSendRequestAgian holds at this moment is what gets attached; assigning that
		// field after Start does not reach the socket.
		_webSocket.LastMatchRequest += OnSendRequestAgian;
		_webSocket.OnMessage += OnMessageReceived;
		_webSocket.OnBinary += OnBinaryMessageReceived;
		_webSocket.OnClosed += OnWebSocketClosed;
		_webSocket.OnError += OnError;
		_webSocket.OnErrorDesc += OnErrorDesc;

		OnStartMatch ();
	}
	#endregion

	#region Implementation

	private void OnWebSocketOpen (WebSocket webSocket) {
		_onOpenWebSocket ();
	}

	private void OnMessageReceived(WebSocket webSocket, string message) {
		MessageStruct messageStruct = JsonConvert.DeserializeObject<MessageStruct>(message);
		
		// Unknown actions match no case and are ignored. data is turned back into text so each
		// handler parses its own shape.
		switch (messageStruct.action) {
			case "start": {
				_onStart (messageStruct.data.ToString ());
			} break;
			case "end": {
				_onEnd (messageStruct.data.ToString ());
			} break;
			case "turn": {
				_onTurn (messageStruct.data.ToString ());
			} break;
			case "sticker": {
				_onSticker (messageStruct.data.ToString ());
			} break;
			case "change_turn": {
				_onChangeTurn (messageStruct.data.ToString ());
			} break;
			case "restart" :{
				SocketManager.instance.Close ();
				// Leaving the match is queued through UnityThread to run in FixedUpdate rather
				// than inside this handler.
				UnityThread.executeInFixedUpdate (() => {
					SocketManager.instance.transform.gameObject.SetActive (false);
					GlobalManager.Instance.GoToMenu ();
				});
			} break;
		}
	}

	public void OnStartMatch () {
		_onStart = (data) => {
			GlobalManager.Instance.GoToMatch();
			
			MatchDataStruct matchDataStruct = JsonConvert.DeserializeObject<MatchDataStruct>(data.ToString());
			
			_matchData = matchDataStruct;
			
			MatchManager.ONLINE = true;

			// The channel name is the match id, so each match has its own stream of steps.
			ScClient.Socket.Channel ch = WebSocket.socketManager.socket.CreateChannel (_matchData.match_id);
			ch.Subscribe();
			ch.OnMessage ((channelName, data1) => {
				UnityThread.executeInFixedUpdate(() => {
					OnStep (data1.ToString ());
				});
			});
		};
	}

	/// <summary>
	/// Until this is called, end, turn, sticker and change_turn messages go to the initial no-op
	/// handlers.
	/// </summary>
	public void OnJoinMatch (Action<string> onEnd, Action<string> onTurn, Action<string> onSticker, Action<string> onChangeTurn) {
		_onEnd = onEnd;
		_onTurn = onTurn;
		_onSticker = onSticker;
		_onChangeTurn = onChangeTurn;
	}

	private void OnBinaryMessageReceived(WebSocket webSocket, byte[] message) {
		Debug.Log("Binary Message received from server. Length: " + message.Length);
	}

	private void OnWebSocketClosed(WebSocket webSocket, UInt16 code, string message) {
		Debug.Log("WebSocket Closed!");
	}

	private void OnError (WebSocket ws, Exception ex) {
		string errorMsg = string.Empty;
	}

	private void OnErrorDesc (WebSocket ws, string error) {
		Debug.Log ("Error: " + error);
	}

	public void StartWebSocket (Action onOpenWebSocket) {
		SocketClusterServer.SocketManager.instance.transform.gameObject.SetActive (true);
		_webSocket.Open ();
		_onOpenWebSocket = onOpenWebSocket;
	}

	public void SetOnOpenWebSocket (Action onOpenWebSocket) {
		_onOpenWebSocket = onOpenWebSocket;
	}

	public void CloseWebSocket () {
		// Start runs again first, building a new WebSocket with all handlers attached and
		// reinstalling the start handler, so a later StartWebSocket opens a fresh connection.
		Start ();
		SocketClusterServer.SocketManager.instance.Close ();
		SocketClusterServer.SocketManager.instance.transform.gameObject.SetActive (false);
	}

	public void Send (string action, object data, Action success = null) {
		// Turn and match id are read from MatchManager's static state at the moment of sending.
		MessageStruct message = new MessageStruct {
			userDeviceId = SystemInfo.deviceUniqueIdentifier,
			action = action,
			data = data,
			turn = MatchManager.TURN_NUMBER,
			matchId = MatchManager.MATCH_ID
		};
		_webSocket.Send (JsonConvert.SerializeObject (message), success);
	}
	#endregion
}
