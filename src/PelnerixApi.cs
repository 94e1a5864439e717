/*
 * Wraps the generated Swagger client for account, game, shop, CMS, legal and code-consumption
 * endpoints behind one shared instance. Most methods close over a generated API object and return
 * an unstarted builder for the caller to chain callbacks onto and Call. SignOff, SendDeviceInfos
 * and the game-session methods start their builders themselves. Two clients share the API key and
 * user agent but differ in timeout. The session id stored by StartGameSession is read later by
 * EndGameSession and GameSendEvent.
 */
using System;
using System.Collections.Generic;
using Com.Pelnerix.Haapi.Swagger.Api;
using Com.Pelnerix.Haapi.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;
using Account = Com.Pelnerix.Haapi.Swagger.Model.Account;
using ApiKey = Com.Pelnerix.Haapi.Swagger.Model.ApiKey;
using Token = Com.Pelnerix.Haapi.Swagger.Model.Token;

public class PelnerixApi {
	public const long DofusGameId = 1L;
	public const long WakfuGameId = 3L;
	public const long KrosmagaGameId = 17L;
	public const long DofusTouchGameId = 18L;
	public const long DofusPetsGameId = 20L;

	public static readonly PelnerixApi Instance = new PelnerixApi();

	/// <summary>
	/// The second client serves only order validation and the legal-content calls, which get the
	/// longer timeout.
	/// </summary>
	private readonly ApiClient ApiClient = new ApiClient("https://api.gamestudio.example/json/Studio/v2");
	private readonly ApiClient NoTimeoutApiClient = new ApiClient("https://api.gamestudio.example/json/Studio/v2");

	public PelnerixApi() {
		// RestSharp timeouts are in milliseconds: 3 s for ordinary calls and 12 s for the other
		// client. With the builder's three timeout retries, an ordinary call can take four 3 s
		// attempts before the error callback runs. The date format is set on the static
		// Configuration, so it applies to every client.
		this.ApiClient.RestClient.Timeout = 3000;
		this.NoTimeoutApiClient.RestClient.Timeout = 12000;
		Configuration.DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
	}

	public long GameSessionId { get; private set; }
	/// <summary>
	/// The getter reads only the main client. The setter keeps both clients' headers in step, and a
	/// null or empty key removes the header rather than sending an empty value.
	/// </summary>
	public string ApiKey {
		get { return this.ApiClient.DefaultHeader["APIKEY"]; }
		set {
			if(string.IsNullOrEmpty(value)) {
				this.ApiClient.DefaultHeader.Remove("APIKEY");
				this.NoTimeoutApiClient.DefaultHeader.Remove("APIKEY");
			} else {
				this.ApiClient.DefaultHeader["APIKEY"] = value;
				this.NoTimeoutApiClient.DefaultHeader["APIKEY"] = value;
			}
		}
	}
	public string UserAgent {
		get { return this.ApiClient.RestClient.UserAgent; }
		set {
			this.ApiClient.RestClient.UserAgent = value;
			this.NoTimeoutApiClient.RestClient.UserAgent = value;
		}
	}

	private const string ShopKey = "DOFUS_PETS_INGAME";
	private const string ShopCurrency = "FAK";
	private const string ShopPaymentMode = "Z1";

	/// <summary>
	/// The language code is read now, on the calling thread, but the login is trimmed only when the
	/// request runs on the worker. The password is sent unchanged.
	/// </summary>
	public ApiResultBuilder<RApiApi<ApiKey>> CreateApiKey(string login, string password) {
		Debug.Log("Create Api Key for login " + login);
		var api = new ApiApi(this.ApiClient);
		var languageCode = I18n.LanguageCode();
		return new ApiResultBuilder<RApiApi<ApiKey>>(() =>
			api.CreateApiKey(login.Trim(), password, true, null, ShopKey, languageCode, null, null, null, ShopCurrency, ShopPaymentMode, null));
	}

	public ApiResultBuilder<RApiApi<ApiKey>> RefreshApiKey(string token) {
		Debug.Log("Refresh Api Key");
		var api = new ApiApi(this.ApiClient);
		return new ApiResultBuilder<RApiApi<ApiKey>>(() =>
			api.RefreshApiKey(token, true));
	}

	public ApiResultBuilder<RAccountApi<Token>> CreateToken() {
		Debug.Log("Create Token for game " + DofusPetsGameId);
		var api = new AccountApi(this.ApiClient);
		return new ApiResultBuilder<RAccountApi<Token>>(() =>
			api.CreateToken(DofusPetsGameId));
	}

	public ApiResultBuilder<RAccountApi<Account>> CreateGuest() {
		Debug.Log("Create guest for game " + DofusPetsGameId);
		var api = new AccountApi(this.ApiClient);
		var languageCode = I18n.LanguageCode();
		return new ApiResultBuilder<RAccountApi<Account>>(() =>
			api.CreateGuest(DofusPetsGameId, languageCode, string.Empty, string.Empty));
	}

	public ApiResultBuilder<RCmsItemsApi<List<CmsArticle>>> CmsItemGet() {
		Debug.Log("Get News items");
		var api = new CmsItemsApi(this.ApiClient);
		var language = I18n.LanguageCode();
		return new ApiResultBuilder<RCmsItemsApi<List<CmsArticle>>>(() =>
			api.Get("NEWS_HOMEPAGE", "DOFUS_PETS", language, 1, 10));
	}

	public void SignOff() {
		Debug.Log("Sign Off");
		var api = new AccountApi(this.ApiClient);
		var appGameVersion = DofusPetsSession.Instance.PelnerixSession;
		var platform = Platform();
		var device = Device();
		var deviceUid = SystemInfo.deviceUniqueIdentifier;
		// Local time; the date format carries the offset, as in GameSendEvent.
		var date = DateTime.Now;
		// The date is captured once, so a sign-off retried after a timeout resends the same
		// timestamp.
		new ApiVoidBuilder(() => api.SignOffWithApiKey(appGameVersion, "GUEST", "STANDALONE", platform, device, null, deviceUid, date)).Call();
	}

	public void SendDeviceInfos() {
		Debug.Log("SendDeviceInfos");
		var api = new AccountApi(this.ApiClient);
		var appGameVersion = DofusPetsSession.Instance.PelnerixSession;
		var platform = Platform();
		var device = Device();
		var deviceUid = SystemInfo.deviceUniqueIdentifier;
		new ApiVoidBuilder(() => api.SendDeviceInfos(appGameVersion, "GUEST", "STANDALONE", platform, device, null, deviceUid)).Call();
	}

	public void StartGameSession() {
		Debug.Log("Start game session");
		var api = new GameApi(this.ApiClient);
		var appGameVersion = DofusPetsSession.Instance.PelnerixSession;
		var date = DateTime.Now;
		// The timestamp is taken when this method runs, not per attempt. A null Data stores
		// session id 0, which later calls then send as is. On error the previous id is kept.
		new ApiResultBuilder<RGameApi<long?>>(() => api.StartSessionWithApiKey(appGameVersion, null, null, date))
			.OnSuccess(result => {
				this.GameSessionId = result.Data ?? 0;
			}).OnError(e => {
				Debug.LogError("[PELNERIX] Unable to start game session : " + e.ErrorCode);
			}).Call();
	}
	public void EndGameSession() {
		Debug.Log("End game session");
		var api = new GameApi(this.ApiClient);
		// GameSessionId is read inside the closure, at request time. It stays 0 until a session
		// start has succeeded.
		new ApiVoidBuilder(() => api.EndSessionWithApiKey(GameSessionId, null))
			.OnError(e => {
				Debug.LogError("[PELNERIX] Unable to end game session : " + e.ErrorCode);
			}).Call();
	}

	public ApiResultBuilder<RShopApi<List<ShopArticle>>> GetArticleByKey(List<string> keys) {
		Debug.Log("GetArticleByKey");
		var api = new ShopApi(this.ApiClient);
		return new ApiResultBuilder<RShopApi<List<ShopArticle>>>(() =>
			api.ArticlesListByKey(keys));
	}

	public ApiResultBuilder<RAccountApi<Account>> AccountGet() {
		Debug.Log("Account get");
		var api = new AccountApi(this.ApiClient);
		return new ApiResultBuilder<RAccountApi<Account>>(() =>
			api.Account());
	}

	public ApiVoidBuilder GameSendEvent(long eventId, string data) {
		Debug.Log("Send event");
		var api = new GameApi(this.ApiClient);
		// The session id and DateTime.Now are read when the request runs, so each timeout retry
		// sends a fresh time.
		return new ApiVoidBuilder(() => api.SendEvent(DofusPetsGameId, this.GameSessionId, eventId, data, DateTime.Now));
	}

	public ApiResultBuilder<RShopApi<ShopBuyResult>> ShopBuy(long articleId, long quantity, float? amount, string currency) {
		Debug.Log("Shop Buy");
		var api = new ShopApi(this.ApiClient);
		return new ApiResultBuilder<RShopApi<ShopBuyResult>>(() => api.SimpleBuy(articleId, quantity, amount, currency));
	}

	public ApiResultBuilder<RShopApi<ShopBuyResult>> MobileValidateOrder(string receipt, long orderId)
	{
		Debug.Log("Validate Order");
		// Receipt validation uses the 12 s client, giving the store check longer to answer.
		var api = new ShopApi(this.NoTimeoutApiClient);
		return new ApiResultBuilder<RShopApi<ShopBuyResult>>(() => api.MobileValidateOrder(receipt, orderId));
	}

	public ApiResultBuilder<RKardApi<KardTicket>> ConsumeByCode(string code) {
		Debug.Log("Consume by code");
		var api = new KardApi(this.ApiClient);
		var lang = I18n.LanguageCode();
		return new ApiResultBuilder<RKardApi<KardTicket>>(() => api.ConsumeByCode(code, lang));
	}

	public ApiResultBuilder<RGameApi<List<GameFriendModel>>> GameFriends() {
		Debug.Log("Game Friends");
		var api = new GameApi(this.ApiClient);
		return new ApiResultBuilder<RGameApi<List<GameFriendModel>>>(() => 
			api.GameFriends(null));
	}

	public ApiResultBuilder<RGameActionsAccountApi<List<GameActionsAccountAvailable>>> AvailableWithApiKey() {
		Debug.Log("AvailableWithApiKey");
		var api = new GameActionsAccountApi(this.ApiClient);
		return new ApiResultBuilder<RGameActionsAccountApi<List<GameActionsAccountAvailable>>>(() =>
			api.AvailableWithApiKey(DofusPetsGameId, null, null));
	}

	public ApiResultBuilder<RLegalsApi<LegalContent>> GetCgu() {
		Debug.Log("Get CGU");
		var api = new LegalsApi(this.NoTimeoutApiClient);
		var lang = I18n.LanguageCode();
		return new ApiResultBuilder<RLegalsApi<LegalContent>>(() =>
			api.Cgu(lang, DofusPetsGameId, null));
	}

	/// <summary>
	/// Blocks the calling thread and bypasses the builder, so there is no offline check, retry or
	/// main-thread error routing.
	/// </summary>
	public RLegalsApi<LegalContent> GetCguSync() {
		Debug.Log("Get CGUsync");
		var api = new LegalsApi(this.NoTimeoutApiClient);
		var lang = I18n.LanguageCode();
		return api.Cgu(lang, DofusPetsGameId, null);
	}

	/// <summary>
	/// Editor platforms map like their matching player, so the editor reports its desktop OS.
	/// </summary>
	private static string Platform() {
		switch (Application.platform) {
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.OSXDashboardPlayer:
				return "MACOS";
			case RuntimePlatform.WindowsPlayer:
			case RuntimePlatform.WindowsEditor:
				return "WINDOWS";
			case RuntimePlatform.IPhonePlayer:
				return "IOS";
			case RuntimePlatform.Android:
				return "ANDROID";
			case RuntimePlatform.LinuxPlayer:
			case RuntimePlatform.LinuxEditor:
				return "LINUX";
			default:
				return "OTHER";
		}
	}
	private static string Device() {
		switch (SystemInfo.deviceType) {
			case DeviceType.Handheld:
				// Pixels divided by dpi give inches, and the diagonal is compared with 6.5. For
				// example, 1080×1920 at 400 dpi gives 2.7 and 4.8, a diagonal of about 5.5, so
				// MOBILE; 1536×2048 at 264 dpi gives about 9.7, so TABLET. A dpi of 0 makes the
				// divisions infinite, giving TABLET.
				var x = Screen.width / Screen.dpi;
				var y = Screen.height / Screen.dpi;
				var size = Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(y, 2));
				return (size > 6.5f) ? "TABLET" : "MOBILE";
			case DeviceType.Desktop:
				return "PC";
			default:
				return "OTHER";
		}
	}
}
