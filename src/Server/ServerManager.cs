/*
 * Wraps each call the game makes to its HTTP backend in one method per endpoint, on a
 * MonoBehaviour kept alive across scene loads. Each method appends a path to serverUri and
 * serializes a small request struct with Json.NET, or passes an empty or "{}" body. It hands the
 * request to RequestManager.Instance.Send together with deviceId. The reply arrives later in a
 * callback with a status code and the response text, so no method returns a result directly. Each
 * callback switches on the status code, deserializes the body on success and calls the caller's
 * delegates. deviceId is filled in Awake, so a request sent before Awake runs carries whatever the
 * field held then.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Server;

namespace Server
{
	/// <summary>
	/// Reached through the static Instance property. The nested structs mirror the JSON request and
	/// response bodies, so their field names are the JSON keys that Json.NET writes and reads.
	/// </summary>
	public class ServerManager: MonoBehaviour
	{
		/// <summary>
		/// When false, DebugServer drops its text. Every request callback logs its status code and
		/// response body through it.
		/// </summary>
		public bool debugMode = false;
		public void DebugServer(string text)
		{
			if (debugMode) {
				Debug.Log (text);
			}
		}

		/// <summary>
		/// Static, so it outlives scene loads and stays true for the rest of the process once the
		/// first Awake has run.
		/// </summary>
		static bool _created = false;
		static ServerManager _instance;

		/// <summary>
		/// Lazily resolved: when no instance has been recorded, it searches the loaded scenes for a
		/// ServerManager. FindObjectOfType returns null when none exists, and so does this
		/// property.
		/// </summary>
		public static ServerManager Instance {
			get {
				if (_instance == null)
					_instance = FindObjectOfType<ServerManager> ();

				return _instance;
			}
		}

		/// <summary>
		/// Base for every endpoint. Methods append paths such as "/user" directly, so a trailing
		/// slash here would produce a double slash in each URI.
		/// </summary>
		public string serverUri = "http://192.168.1.106:12180";

		/// <summary>
		/// Passed as the fourth argument to Send by most methods. Catalog-style calls pass an empty
		/// string in its place.
		/// </summary>
		public string deviceId;
		/// <summary>
		/// Records this object as the shared instance when it is constructed, so Instance can
		/// return it without a scene search.
		/// </summary>
		private ServerManager() {
			_instance = this;
		}

		void Awake()
		{ 
			// Runs on every Awake, before the guard, so deviceId is set even on an object that is
			// not kept across scenes.
			deviceId = SystemInfo.deviceUniqueIdentifier; 
			// Only the first ServerManager to wake is marked DontDestroyOnLoad. A later one still
			// wakes but is unloaded with its scene.
			if (_created == false) 
			{ 
				DontDestroyOnLoad(gameObject); 
				_created = true; 
			}  
		}


		/// <summary>
		/// Fetches the current user by device id. 200 deserializes the body into a User. 401 and
		/// 500 both go to onError, and 404 goes to onNotRegister, which lets the caller tell an
		/// unknown device apart from a failure.
		/// </summary>
		public void Login(Action<User> onSucceed, Action onError, Action onNotRegister)
		{
			string uri = serverUri + "/user";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("Login: " + statusCode + " // " + data);
				// A status not listed here falls through the switch, and none of the three
				// callbacks runs.
				switch (statusCode)
				{
					case 200:
						onSucceed(JsonConvert.DeserializeObject<User>(data));
						break;
					case 401:
						onError();
						break;
					case 404:
						onNotRegister();
						break;
					case 500:
						onError();
						break;
				}
			}, deviceId, "");
		}

		/// <summary>
		/// Registration body. device_id, name and marketType are serialized with exactly these
		/// names.
		/// </summary>
		public struct RegisterStruct
		{
			public string device_id;
			public string name;
			public MarketType marketType;
		}
		/// <summary>
		/// Creates an account for this device with the given nickname and the build's market. On
		/// 201 it closes the loading dialog and loads the "menu" scene itself, so success has no
		/// caller callback.
		/// </summary>
		public void Register(string nickName, Action onError, int retries = 3)
		{
			string uri = serverUri + "/user";

			RegisterStruct registerStruct = new RegisterStruct
			{
				device_id = deviceId,
				name = nickName,
				marketType = GameConstants.Market
			};

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("Register: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 201:
						// The loading dialog is closed only on this path, not on the error paths.
						DialogBox.Instance.CloseLoading();
						SceneManager.LoadScene("menu");
						break;
					case 401:
						onError();
						break;
					case 404:
						// A 404 resends the same request with one fewer retry. With the default of
						// 3, up to four requests go out, and onError runs only after the fourth
						// also returns 404.
						if (retries > 0)
							Register(nickName, onError, retries - 1);
						else
							onError();
						break;
					case 500:
						onError();
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(registerStruct));
		}

		/// <summary>
		/// Replaces the user's decks with the serialized list. Only 204 counts as success; the
		/// listed error statuses all go to onError.
		/// </summary>
		public void ChangeDeck(List<Deck> decks, Action onSucceed, Action onError)
		{
			string uri = serverUri + "/user/deck";

			RequestManager.Instance.Send(RequestMethod.PUT, uri, (statusCode, data) =>
			{
				DebugServer("ChangeDeck: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 204:
						onSucceed();
						break;
					case 400:
						onError();
						break;
					case 401:
						onError();
						break;
					case 404:
						onError();
						break;
					case 500:
						onError();
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(decks));
		}

		/// <summary>
		/// Sends a new value for one achievement key. Only 200 calls onSucceed. The listed 4xx
		/// statuses and any other status end with no callback, so a caller waiting on onSucceed
		/// gets no failure signal.
		/// </summary>
		public void UpdateAchievemenet(string key, int value, Action onSucceed)
		{
			string uri = serverUri + "/user/achievement";

			UpdateAchievementResult result = new UpdateAchievementResult
			{
				key = key,
				value = value
			};

			RequestManager.Instance.Send(RequestMethod.PUT, uri, (statusCode, data) =>
			{
				DebugServer("Update Achievemenet: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						onSucceed();
						break;
					case 400:
						break;
					case 401:
						break;
					case 404:
						break;
					case 422:
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(result));
		}

		/// <summary>
		/// Request body carrying only the achievement key.
		/// </summary>
		struct ClaimStruct
		{
			public string key;
		}
		/// <summary>
		/// On 200 the claim result is applied to User.Instance before onSucceed runs, so the
		/// callback already sees the updated user.
		/// </summary>
		public void ClaimAchievemenet(string key, Action onSucceed)
		{
			string uri = serverUri + "/user/achievement/claim";

			ClaimStruct claimStruct = new ClaimStruct
			{
				key = key
			};

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("Login: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						User.Instance.ClaimAchievement(key, JsonConvert.DeserializeObject<ClaimAchievementResult>(data));
						onSucceed();
						break;
					case 400:
						break;
					case 401:
						break;
					case 404:
						break;
					case 422:
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(claimStruct));
		}

		/// <summary>
		/// Shared by UnlockChest and VideoChest. The chest id is a long.
		/// </summary>
		struct ChestStruct
		{
			public long userChestId;
		}
		/// <summary>
		/// Response wrapper. The unlocked chest comes back under updatedChest, and only that field
		/// is passed on.
		/// </summary>
		struct UnlockChestStruct
		{
			public UserChest updatedChest;
		}
		/// <summary>
		/// Starts unlocking one of the user's chests. 200 yields the updated chest; every other
		/// status yields no callback.
		/// </summary>
		public void UnlockChest(long chestId, Action<UserChest> onSucceed)
		{
			string uri = serverUri + "/chest/unlock";

			ChestStruct chestStruct = new ChestStruct
			{
				userChestId = chestId,
			};

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("UnlockChest: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						UnlockChestStruct unlockChestStruct = JsonConvert.DeserializeObject<UnlockChestStruct>(data);
						onSucceed(unlockChestStruct.updatedChest);
						break;
					case 400:
						break;
					case 401:
						break;
					case 404:
						break;
					case 422:
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(chestStruct));
		}

		struct OpenChestStruct
		{
			public long userChestId;
			public bool force;
		}
		/// <summary>
		/// force is only forwarded and never interpreted here. On 200 the whole response body
		/// becomes the OpenChestResult.
		/// </summary>
		public void OpenChest(long chestId, bool force, Action<OpenChestResult> onSucceed)
		{
			string uri = serverUri + "/chest/open";

			OpenChestStruct chestStruct = new OpenChestStruct
			{
				userChestId = chestId,
				force = force
			};

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("OpenChest: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						OpenChestResult chestResult = JsonConvert.DeserializeObject<OpenChestResult>(data);
						onSucceed(chestResult);
						break;
					case 400:
						break;
					case 401:
						break;
					case 404:
						break;
					case 422:
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(chestStruct));
		}


		/// <summary>
		/// Has no parameters, so it sends a literal "{}" body. Result handling matches OpenChest.
		/// </summary>
		public void OpenFreeChest(Action<OpenChestResult> onSucceed)
		{
			string uri = serverUri + "/chest/free";

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("OpenFreeChest: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						OpenChestResult chestResult = JsonConvert.DeserializeObject<OpenChestResult>(data);
						onSucceed(chestResult);
						break;
					case 400:
						break;
					case 401:
						break;
					case 404:
						break;
					case 422:
						break;
				}
			}, deviceId, "{}");
		}

		/// <summary>
		/// Same shape as OpenFreeChest, on the war-chest path.
		/// </summary>
		public void OpenWarChest(Action<OpenChestResult> onSucceed)
		{
			string uri = serverUri + "/chest/war";

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("OpenWarChest: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						OpenChestResult chestResult = JsonConvert.DeserializeObject<OpenChestResult>(data);
						onSucceed(chestResult);
						break;
					case 400:
						break;
					case 401:
						break;
					case 404:
						break;
					case 422:
						break;
				}
			}, deviceId, "{}");
		}

		public struct TutorialStruct
		{
			public int tut;
		}
		/// <summary>
		/// Stores the tutorial progress index under the JSON key tut. Only 200 calls onSucceed.
		/// </summary>
		public void SetTutorailState(int tutorialIndex, Action onSucceed)
		{
			string uri = serverUri + "/user/tut";

			TutorialStruct tutorialStruct = new TutorialStruct { tut = tutorialIndex };
			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("SetTutorailState: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						onSucceed();
						break;
					case 400:
						break;
					case 401:
						break;
					case 404:
						break;
					case 422:
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(tutorialStruct));
		}
		
		/// <summary>
		/// Reuses ChestStruct, so the body holds only userChestId. The reply is parsed as a full
		/// OpenChestResult, as in OpenChest.
		/// </summary>
		public void VideoChest(long chestId, Action<OpenChestResult> onSucceed)
		{
			string uri = serverUri + "/chest/video";

			ChestStruct chestStruct = new ChestStruct
			{
				userChestId = chestId
			};

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("VideoChest: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						OpenChestResult chestResult = JsonConvert.DeserializeObject<OpenChestResult>(data);
						onSucceed(chestResult);
						break;
					case 400:
						break;
					case 401:
						break;
					case 404:
						break;
					case 422:
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(chestStruct));
		}

		struct PurchaseNewCardStruct
		{
			public uint card_id;
		}
		/// <summary>
		/// Buys a card by catalog id. 402 is the only status mapped to notEnoughStar, and other
		/// errors produce no callback.
		/// </summary>
		public void PurchaseNewCard(uint cardId, Action onSucceed, Action notEnoughStar)
		{
			PurchaseNewCardStruct cardStruct = new PurchaseNewCardStruct
			{
				card_id = cardId
			};

			string uri = serverUri + "/user/card";

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("PurchaseNewCard: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 201:
						{
							// The purchase result is applied to the local user first. Login then
							// fetches the whole user again and replaces User.Instance. onSucceed
							// runs only after that second request returns 200, because the
							// reload's error and not-registered handlers are empty lambdas.
							User.Instance.BuyCard(cardId, JsonConvert.DeserializeObject<PurchaseNewCardResult>(data));

							Login((user) => {
								User.Instance = user;
								onSucceed();
							}, () => { }, () => { });
						}

						break;

					case 400:
						break;
					case 401:
						break;
					case 402:
						notEnoughStar();
						break;
					case 404:
						break;
					case 412:
						break;
					case 422:
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(cardStruct));
		}

		struct UpgradeCardStruct
		{
			public uint user_card_id;
		}
		/// <summary>
		/// Upgrades an owned card by its user-card id, not its catalog id. It sends a PUT to the
		/// same path that PurchaseNewCard posts to. On 200 the parsed UpgradeCardResult is handed
		/// back without reloading the user.
		/// </summary>
		public void UpgradeCard(uint userCardId, Action<UpgradeCardResult> onSucceed, Action notEnoughStar)
		{
			UpgradeCardStruct cardStruct = new UpgradeCardStruct
			{
				user_card_id = userCardId
			};

			string uri = serverUri + "/user/card";

			RequestManager.Instance.Send(RequestMethod.PUT, uri, (statusCode, data) =>
			{
				DebugServer("UpgradeCard: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						UpgradeCardResult result = JsonConvert.DeserializeObject<UpgradeCardResult>(data);
						onSucceed(result);
						break;

					case 400:
						break;
					case 401:
						break;
					case 402:
						notEnoughStar();
						break;
					case 404:
						break;
					case 412:
						break;
					case 422:
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(cardStruct));
		}

		/// <summary>
		/// Response wrapper for GetMyShop; the shop sits under the shop key.
		/// </summary>
		public struct UserShopStruct
		{
			public UserShop shop;
		}

		/// <summary>
		/// Catalog call: an empty string goes where other calls pass deviceId. Only 200 reaches the
		/// caller.
		/// </summary>
		public void GetScenarios(Action<List<Scenario>> onSucceed)
		{
			string uri = serverUri + "/scenario";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetScenarios: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						List<Scenario> scenarios = JsonConvert.DeserializeObject<List<Scenario>>(data);
						onSucceed(scenarios);
						break;
				}
			}, "", "");
		}

		/// <summary>
		/// Only 200 reaches the caller, with the shop unwrapped from its struct.
		/// </summary>
		public void GetMyShop(Action<UserShop> onSucceed)
		{
			string uri = serverUri + "/shop/myshop";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetMyShop: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						UserShopStruct shop = JsonConvert.DeserializeObject<UserShopStruct>(data);
						onSucceed(shop.shop);
						break;
				}
			}, deviceId, "");
		}
		public struct MessageResultStruct
		{
			public List<UserMessage> messages;
		}
		/// <summary>
		/// Unwraps the messages array from the reply. Replies other than 200 are ignored.
		/// </summary>
		public void GetMessage(Action<List<UserMessage>> onSucceed)
		{
			string uri = serverUri + "/message/all";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetMessage: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						MessageResultStruct messageResultStruct = JsonConvert.DeserializeObject<MessageResultStruct>(data);
						onSucceed(messageResultStruct.messages);
						break;
				}
			}, deviceId, "");
		}

		public struct GetTourStruct
		{
			public Tour tour;
		}
		/// <summary>
		/// 500 is treated as having no tour: onSucceed receives null instead of an error callback,
		/// so callers must handle a null Tour.
		/// </summary>
		public void GetTour(Action<Tour> onSucceed)
		{
			string uri = serverUri + "/tour";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetTour: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						GetTourStruct tour = JsonConvert.DeserializeObject<GetTourStruct>(data);
						onSucceed(tour.tour);
						break;
					case 500:
						onSucceed(null);
						break;
				}
			}, deviceId, "");
		}

		public struct EnterTourStruct
		{
			public int medal;
			public UserTour tour;
		}
		/// <summary>
		/// Sent as a GET with an empty body. The caller receives the medal count and the user's
		/// tour together in one struct.
		/// </summary>
		public void EnterTour(Action<EnterTourStruct> onSucceed)
		{
			string uri = serverUri + "/entertour";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("EnterTour: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						EnterTourStruct enterTour = JsonConvert.DeserializeObject<EnterTourStruct>(data);
						onSucceed(enterTour);
						break;
				}
			}, deviceId, "");
		}

		/// <summary>
		/// Shop purchase request. The caller fills in the ids and token; PurchaseMyShop overwrites
		/// marketType before sending.
		/// </summary>
		public struct PurchaseMyShopStruct
		{
			public long shopCardId;
			public long myShopItemId;
			public string token;
			public MarketType marketType;
		}
		/// <summary>
		/// Everything the purchase can grant. Json.NET leaves fields the server omits at their
		/// defaults, null or 0.
		/// </summary>
		public struct PurchaseMyShopResultStruct
		{
			public List<UserCard> newUserCards;
			public int newStar;
			public int newMedal;
			public Sticker newSticker;
		}
		/// <summary>
		/// The struct arrives by value, so setting marketType changes only this copy, and the
		/// caller's struct keeps its own value.
		/// </summary>
		public void PurchaseMyShop(PurchaseMyShopStruct purchaseMyShopStruct, Action<PurchaseMyShopResultStruct> onSucceed)
		{
			purchaseMyShopStruct.marketType = GameConstants.Market;
			// Logs the exact body that is sent below when debugMode is on.
			DebugServer("SEND: " + JsonConvert.SerializeObject(purchaseMyShopStruct));

			string uri = serverUri + "/shop/myshop/purchase";

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("PurchaseMyShop: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						PurchaseMyShopResultStruct result = JsonConvert.DeserializeObject<PurchaseMyShopResultStruct>(data);
						onSucceed(result);
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(purchaseMyShopStruct));
		}

		/// <summary>
		/// Store product list, requested without a device id. Only 200 calls back.
		/// </summary>
		public void GetProducts(Action<List<Product>> onSucceed)
		{
			string uri = serverUri + "/shop/product";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetProducts: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						List<Product> products = JsonConvert.DeserializeObject<List<Product>>(data);
						onSucceed(products);
						break;
				}
			}, "", "");
		}

		/// <summary>
		/// Startup data: the server version number, a server-down message and the full sticker
		/// list.
		/// </summary>
		public struct VersionStruct
		{
			public int version;
			public Message serverDownMessage;
			public List<StickerDB> allStickers;
		}
		/// <summary>
		/// Requested without a device id. The debug line prints the uri with the status code
		/// appended directly after it.
		/// </summary>
		public void GetVersion(Action<VersionStruct> onSucceed)
		{
			string uri = serverUri + "/version";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetVersion: " + " uri: " + uri + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						VersionStruct version = JsonConvert.DeserializeObject<VersionStruct>(data);
						onSucceed(version);
						break;
				}
			}, "", "");
		}


		struct PurchaseStruct
		{
			public string sku;
			public string token;
			public long id;
			public MarketType marketType;
		}
		/// <summary>
		/// Store purchase reply: premium flag, star and medal totals, an opened chest, a sticker
		/// and new cards. Any of these may be left at its default when absent from the reply.
		/// </summary>
		public struct PurchaseResponseStruct
		{
			public bool is_premium;
			public int star;
			public int newMedal;
			public OpenChestResult chestResult;
			public Sticker newSticker;
			public List<UserCard> newUserCards;
		}
		public struct CountryStruct
		{
			public string country;
		}
		/// <summary>
		/// Sets the user's country. 200 calls onSucceed. 402, 404, 409 and 500 all call the same
		/// onError, so the caller cannot tell them apart.
		/// </summary>
		public void ChangeCountry(string country, Action onSucceed, Action onError)
		{
			CountryStruct countryStruct = new CountryStruct
			{
				country = country
			};

			string uri = serverUri + "/user/country";

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("ChangeCountry: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						onSucceed();
						break;
					case 402:
						onError();
						break;
					case 404:
						onError();
						break;
					case 409:
						onError();
						break;
					case 500:
						onError();
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(countryStruct));
		}

		public struct ClaimCodeResultStruct
		{
			public long newStar;
		}
		public struct ClaimCodeStruct
		{
			public string code;
		}
		/// <summary>
		/// Redeems a code. 200 passes the server's newStar value on as a long. 403 and 404 pass
		/// different string keys to onError, so the caller can tell the two failures apart.
		/// </summary>
		public void ClaimCode(string code, Action<long> onSucceed, Action<string> onError)
		{
			ClaimCodeStruct claimStruct = new ClaimCodeStruct
			{
				code = code
			};

			string uri = serverUri + "/user/code";

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("ClaimCode: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						{
							ClaimCodeResultStruct result = JsonConvert.DeserializeObject<ClaimCodeResultStruct>(data);
							onSucceed(result.newStar);
						}
						break;


					case 403:
						onError("claimCodeError");
						break;
					case 404:
						onError("claimCodeError2");
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(claimStruct));
		}


		/// <summary>
		/// Reports a completed store purchase, sku plus purchase token, for this device and market.
		/// 200 hands the parsed reply to onSucceed. 402, 404 and 500 each pass their own key to
		/// onError.
		/// </summary>
		public void PurchaseProducts(string sku, string token, Action<PurchaseResponseStruct> onSucceed, Action<string> onError)
		{
			PurchaseStruct purchase = new PurchaseStruct
			{
				sku = sku,
				token = token,
				marketType = GameConstants.Market
			};

			string uri = serverUri + "/shop/purchase";

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("PurchaseProducts: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						{
							PurchaseResponseStruct result = JsonConvert.DeserializeObject<PurchaseResponseStruct>(data);
							onSucceed(result);
						}
						break;

					case 402:
						onError("tokenIsWrong");
						break;

					case 404:
						onError("userNotFound");
						break;

					// 409 calls neither callback. Depending on GameConstants.Market, one of two
					// store bridges is asked to consume or recover the purchase; for any other
					// market nothing happens.
					case 409:
				   	{
				   		if (GameConstants.Market == MarketType.BAZAAR)
				   		{
				   			BazaarBridge.Instance.Consume();
				   		}
				   		else if(GameConstants.Market == MarketType.MYKET)
				   		{
				   			PurchseManager.Instance.Recovery();
				   		}
				   	}
						break;

					case 500:
						onError("internalError");
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(purchase));
		}

		public struct MessageClaimStruct
		{
			public int newStar;
			public int newMedal;
		}
		public struct MessageStruct
		{
			public long messageId;
		}
		/// <summary>
		/// Collects the reward attached to a message and returns the new star and medal values. 403
		/// is the only error passed on to onError.
		/// </summary>
		public void ClaimMessage(long messageId, Action<MessageClaimStruct> onSucceed, Action onError)
		{
			string uri = serverUri + "/message/claim";

			MessageStruct messageStruct = new MessageStruct
			{
				messageId = messageId
			};

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("ClaimMessage: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						MessageClaimStruct result = JsonConvert.DeserializeObject<MessageClaimStruct>(data);
						onSucceed(result);
						break;

					case 403:
						onError();
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(messageStruct));
		}

		/// <summary>
		/// Marks a message as seen. 200 calls onSucceed, 500 calls onError, and any other status
		/// calls neither.
		/// </summary>
		public void SeenMessage(long messageId, Action onSucceed, Action onError)
		{
			string uri = serverUri + "/message/seen";

			MessageStruct messageStruct = new MessageStruct
			{
				messageId = messageId
			};

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("SeenMessage: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						onSucceed();
						break;

					case 500:
						onError();
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(messageStruct));
		}

		/// <summary>
		/// id_Token is written with exactly this casing as the JSON key.
		/// </summary>
		public struct GoogleSignStruct
		{
			public string id_Token;
		}
		/// <summary>
		/// Sends a sign-in identity token for this device's account. A 409 reply is treated as
		/// success, the same as 200, and 401 goes to onError.
		/// </summary>
		public void GoogleSignIn(string googleUserIdtoken, Action onSucceed, Action onError)
		{
			string uri = serverUri + "/user/google";

			GoogleSignStruct googleSignStruct = new GoogleSignStruct
			{
				id_Token = googleUserIdtoken
			};

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("GoogleSignIn: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						onSucceed();
						break;

					case 401:
						onError();
						break;

					case 409:
						onSucceed();
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(googleSignStruct));
		}

		/// <summary>
		/// Sends the same token body to the load path. The reply body is not parsed; only 200 and
		/// 500 reach the caller.
		/// </summary>
		public void LoadUser(string googleUserIdtoken, Action onSucceed, Action onError)
		{
			string uri = serverUri + "/user/load";

			GoogleSignStruct googleSignStruct = new GoogleSignStruct
			{
				id_Token = googleUserIdtoken
			};

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("LoadUser: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						onSucceed();
						break;

					case 500:
						onError();
						break;
				}
			}, deviceId, JsonConvert.SerializeObject(googleSignStruct));
		}

		/// <summary>
		/// Reply for both video reward calls; only star is read from it.
		/// </summary>
		struct VideoResponseStruct
		{
			public int star;
		}
		/// <summary>
		/// POST with an empty body. On 200 the star value from the reply is passed on, and on 500
		/// onError runs.
		/// </summary>
		public void MainVideo(Action<int> onSucceed, Action onError)
		{
			string uri = serverUri + "/user/video/main";

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("PurchaseNewCard: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						{
							VideoResponseStruct response = JsonConvert.DeserializeObject<VideoResponseStruct>(data);
							onSucceed(response.star);
						}
						break;

					case 500:
						onError();
						break;
				}
			}, deviceId, "");
		}

		/// <summary>
		/// Same as MainVideo, on the match path.
		/// </summary>
		public void MatchVideo(Action<int> onSucceed, Action onError)
		{
			string uri = serverUri + "/user/video/match";

			RequestManager.Instance.Send(RequestMethod.POST, uri, (statusCode, data) =>
			{
				DebugServer("MatchVideo: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						{
							VideoResponseStruct response = JsonConvert.DeserializeObject<VideoResponseStruct>(data);
							onSucceed(response.star);
						}
						
						break;

					case 500:
						onError();
						break;
				}
			}, deviceId, "");
		}

		/// <summary>
		/// Trophy leaderboard, requested with the device id. Only 200 is passed on.
		/// </summary>
		public void GetLeaderboardTrophies(Action<LeaderboardResult> onSucceed)
		{
			string uri = serverUri + "/leaderboard/trophy";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetLeaderboardTrophies: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						LeaderboardResult result = JsonConvert.DeserializeObject<LeaderboardResult>(data);
						onSucceed(result);
						break;
				}
			}, deviceId, "");
		}

		/// <summary>
		/// Same as GetLeaderboardTrophies, on the wins path.
		/// </summary>
		public void GetLeaderboardWins(Action<LeaderboardResult> onSucceed)
		{
			string uri = serverUri + "/leaderboard/wins";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetLeaderboardWins: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						LeaderboardResult result = JsonConvert.DeserializeObject<LeaderboardResult>(data);
						onSucceed(result);
						break;
				}
			}, deviceId, "");
		}

		/// <summary>
		/// Full card catalog, requested without a device id.
		/// </summary>
		public void GetCards(Action<List<Card>> onSucceed)
		{
			string uri = serverUri + "/card";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetCards: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						List<Card> cards = JsonConvert.DeserializeObject<List<Card>>(data);
						onSucceed(cards);
						break;
				}
			}, "", "");
		}
		/// <summary>
		/// All achievement definitions, requested without a device id, unlike GetUserAchievements,
		/// which sends it.
		/// </summary>
		public void GetAchievements(Action<List<Achievement>> onSucceed)
		{
			string uri = serverUri + "/achievement";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetAchievements: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						List<Achievement> achievements = JsonConvert.DeserializeObject<List<Achievement>>(data);
						onSucceed(achievements);
						break;
				}
			}, "", "");
		}
		/// <summary>
		/// The user's own achievement progress. It uses the same path as UpdateAchievemenet, but
		/// with GET.
		/// </summary>
		public void GetUserAchievements(Action<List<UserAchievement>> onSucceed)
		{
			string uri = serverUri + "/user/achievement";

			RequestManager.Instance.Send(RequestMethod.GET, uri, (statusCode, data) =>
			{
				DebugServer("GetUserAchievements: " + statusCode + " // " + data);
				switch (statusCode)
				{
					case 200:
						List<UserAchievement> achievements = JsonConvert.DeserializeObject<List<UserAchievement>>(data);
						onSucceed(achievements);
						break;
				}
			},deviceId, "");
		}
	}
}
