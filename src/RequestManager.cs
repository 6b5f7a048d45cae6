/*
 * Sends HTTP GET, POST and PUT requests as coroutines on this MonoBehaviour and reports each
 * result to a callback with the response code and body text. Send picks the coroutine by method,
 * and each coroutine sets the AUTHORIZATION header when the value from authenticate is non-empty,
 * waits for the request and then calls back. The instance is recorded on construction or found
 * lazily.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;
using ScClient;

public class RequestManager : MonoBehaviour {


	/// <summary>
	/// Returns the user name unchanged, so the header carries that name; password is not read.
	/// </summary>
	public static string authenticate(string username, string password) {
		return username;
	}

	private static RequestManager _instance;
	public static RequestManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<RequestManager> ();
			}

			return _instance;
		}
	}

	private RequestManager () {
		_instance = this;
	}

	public void Send (RequestMethod method, string uri, Newtonsoft.Json.Serialization.Action<long, string> response, string userName = "", string sendData = "") {
		string authenticateString = authenticate (userName, "");

		// Methods other than GET, POST and PUT start no request, and the callback is never called.
		switch (method) {
			case RequestMethod.GET: {
					// The coroutine belongs to this object, so destroying it stops the request and
					// the callback is not called.
					StartCoroutine (GetRequest (uri, response, authenticateString));
				} break;
			case RequestMethod.POST: {
					StartCoroutine (PostRequest (uri, sendData, authenticateString, response));
				} break;
			case RequestMethod.PUT: {
					StartCoroutine (PutRequest (uri, sendData, authenticateString, response));
				} break;
		}
	}

	IEnumerator GetRequest (string uri, Newtonsoft.Json.Serialization.Action<long, string> response, string authorization) {
		using (UnityWebRequest www = UnityWebRequest.Get (uri)) {
			www.chunkedTransfer = false;
			if (!string.IsNullOrEmpty (authorization)) {
				www.SetRequestHeader ("AUTHORIZATION", authorization);
			}
			yield return www.SendWebRequest ();
			// The callback runs once the request completes, whether or not it failed, so callers
			// must check the code themselves.
			response (www.responseCode, www.downloadHandler.text);
		}
	}

	IEnumerator PostRequest (string uri, string postData, string authorization, Newtonsoft.Json.Serialization.Action<long, string> response) {
		byte[] postArray = Encoding.UTF8.GetBytes (postData);
		// The request starts with an empty body; a non-empty postData swaps in the raw UTF-8 bytes
		// with a JSON content type, otherwise the empty body is sent as is.
		using (UnityWebRequest www = UnityWebRequest.Post (uri, string.Empty)) {
			if (!string.IsNullOrEmpty (postData)) {
				UploadHandlerRaw uH = new UploadHandlerRaw (postArray);
				www.uploadHandler = uH;
				www.SetRequestHeader ("Content-Type", "application/json");
			}
			if (!string.IsNullOrEmpty (authorization)) {
				www.SetRequestHeader ("AUTHORIZATION", authorization);
			}
			yield return www.SendWebRequest ();
			response (www.responseCode, www.downloadHandler.text);
		}
	}

	IEnumerator PutRequest (string uri, string postData, string authorization, Newtonsoft.Json.Serialization.Action<long, string> response) {
		byte[] putArray = Encoding.UTF8.GetBytes (postData);
		using (UnityWebRequest www = UnityWebRequest.Put (uri, putArray)) {
			// Unlike POST, the JSON content type is set even when the body is empty.
			www.SetRequestHeader ("Content-Type", "application/json");
			if (!string.IsNullOrEmpty (authorization)) {
				www.SetRequestHeader ("AUTHORIZATION", authorization);
			}

			yield return www.SendWebRequest ();
			response (www.responseCode, www.downloadHandler.text);
		}
	}

}
