/*
 * Wraps a generated REST client for the game server in one shared object whose methods each return
 * a deferred request. The constructor sets timeouts on two ApiClient instances and loads a client
 * certificate from Unity resources onto ApiClient, which every wrapper method here passes to a new
 * endpoint object. Each wrapper logs a message, builds that endpoint object and captures its
 * arguments in a lambda. The lambda goes to ApiResultBuilder when the endpoint returns data and to
 * ApiVoidBuilder when it does not. No request is sent until the builder runs the lambda. Connected
 * combines a settable flag with Unity's network reachability.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using RestSharp;
using IO.Swagger.Client;
using Com.Pelnerix.Dofuspets.Swagger.Api;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Singleton: the constructor is private, so Instance is the only object, and the methods below
/// share its two clients.
/// </summary>
public class DofusPetsApi
{

	/// <summary>
	/// The static field initializer runs the constructor the first time the type is used. If the
	/// constructor throws, for example because the certificate asset is missing, that first access
	/// fails with a TypeInitializationException, and every later access fails the same way.
	/// </summary>
	public static readonly DofusPetsApi
		Instance = new DofusPetsApi ();

	/// <summary>
	/// CertName is the resource path that Resources.Load resolves, so the asset must be named this
	/// and sit under a Resources folder. CertPass unlocks the PKCS#12 bytes in the constructor.
	/// </summary>
	private const string 
		CertName = "client_cert",
		CertPass = "CERT_PASSWORD_PLACEHOLDER";

	/// <summary>
	/// Holds only the value last given to the Connected setter; the getter also checks reachability
	/// before reporting it.
	/// </summary>
	private bool _connected = false;
	/// <summary>
	/// Starts false, and no method in this class reads or writes it.
	/// </summary>
	public bool BadVersion = false;
	/// <summary>
	/// Reads true only when Unity reports some network reachability and the stored flag is true.
	/// Setting true while the device is offline still reads back false, because the setter writes
	/// only _connected.
	/// </summary>
	public bool Connected {
		get { return Application.internetReachability != NetworkReachability.NotReachable && _connected; }
		set { _connected = value; }
	}

	/// <summary>
	/// Used by every wrapper below and the only client given the certificate. The base URL includes
	/// an explicit port, so endpoint paths from the generated APIs are appended to it.
	/// </summary>
	public readonly ApiClient ApiClient = new ApiClient ("https://platform.example:8443/");
	/// <summary>
	/// Points at the same base URL as ApiClient but gets a longer timeout in the constructor.
	/// </summary>
	public readonly ApiClient NoTimeOutApiClient = new ApiClient ("https://platform.example:8443/");

	/// <summary>
	/// Starts the flag as connected. The effective Connected value still depends on reachability at
	/// each read.
	/// </summary>
	private DofusPetsApi () {
		Connected = true;


		// RestSharp timeouts are in milliseconds, so this gives 5 seconds for ApiClient and 15
		// seconds for the second client.
		ApiClient.RestClient.Timeout = 5000;
		NoTimeOutApiClient.RestClient.Timeout = 15000;

		// Resources.Load returns null when no TextAsset has this name, and reading .bytes on the
		// next line then throws NullReferenceException.
		var ClientCertificateTextAsset = Resources.Load <TextAsset> (CertName);
		// The bytes are parsed as a password-protected certificate container. A wrong password or
		// malformed data throws here, inside the singleton's construction.
		var x509Cert = new X509Certificate2 (ClientCertificateTextAsset.bytes, CertPass);
		// This replaces any certificate collection already on the RestClient with one holding just
		// this certificate, so every request through ApiClient presents it.
		ApiClient.RestClient.ClientCertificates = new X509CertificateCollection { x509Cert };
	}

	/// <summary>
	/// Returns without contacting the server. The token is captured by the lambda and sent only
	/// when the builder invokes it, and the same pattern holds for every method below.
	/// </summary>
	public ApiResultBuilder<Session> AuthLoginPelnerix (string token) {
		Debug.Log ("Auth login with token");
		var api = new AuthApi (ApiClient);
		return new ApiResultBuilder<Session> (
				 () => {return api.LoginPelnerix ( token );}
		);
	}

	public ApiResultBuilder<Session> AuthLoginGoogle (string token) {
		Debug.Log ("Auth login Google with auth token");
		var api = new AuthApi (ApiClient);
		// The language code is read now, when the builder is created, not when the request runs.
		// If the language changes between the two, the older value is still sent.
		var language = I18n.LanguageCode ();
		return new ApiResultBuilder<Session> (
				() => {return api.LoginGoogle (token, language);}
		);
	}

	public ApiResultBuilder<Session> AuthLoginFacebook (string token) {
		Debug.Log ("Auth login Facebook with auth token");
		var api = new AuthApi (ApiClient);
		var language = I18n.LanguageCode ();
		return new ApiResultBuilder<Session> (
				() => {return api.LoginFacebook (token, language);}
		);
	}

	/// <summary>
	/// The optional account is passed through unchanged, null included, so calling with no argument
	/// and calling with null send the same request.
	/// </summary>
	public ApiResultBuilder<Credential> CredGet (string account = null) {
		Debug.Log ("Credential get");
		var api = new CredentialApi (ApiClient);
		return new ApiResultBuilder<Credential> (
				() => {return api.Get (account);}
		);
	}

	public ApiResultBuilder<Credential> CredGetPelnerix (long account) {
		Debug.Log ("Credential get Pelnerix");
		var api = new CredentialApi (ApiClient);
		return new ApiResultBuilder<Credential> (
				() => {return api.GetPelnerix (account);}
		);
	}

	public ApiResultBuilder<Credential> CredGetFacebook (string user) {
		Debug.Log ("Credential get Facebook");
		var api = new CredentialApi (ApiClient);
		return new ApiResultBuilder<Credential> (
				() => {return api.GetFacebook (user);}
		);
	}

	public ApiVoidBuilder CredLinkGoogle (string token) {
		Debug.Log ("Credential link Google with token");
		var api = new CredentialApi (ApiClient);
		return new ApiVoidBuilder (
				() => {api.LinkGoogle (token);}
		);
	}

	public ApiVoidBuilder CredLinkFacebook (string token) {
		Debug.Log ("Credential link Facebook with token");
		var api = new CredentialApi (ApiClient);
		return new ApiVoidBuilder (
				() => {api.LinkFacebook (token);}
		);
	}


	public ApiVoidBuilder CredLinkPelnerix (string token) {
		Debug.Log ("Credential link Pelnerix with token");
		var api = new CredentialApi (ApiClient);
		return new ApiVoidBuilder (
				() => {api.LinkPelnerix (token);}
		);
	}

	/// <summary>
	/// Like CredGet, a null account is forwarded to the endpoint as is.
	/// </summary>
	public ApiResultBuilder<Account> AccountGet (string account = null) {
		Debug.Log ("Account get");
		var api = new AccountApi (ApiClient);
		return new ApiResultBuilder<Account> (
			() => {return api.Get(account);}
		);
	}

	/// <summary>
	/// The log line reads account.Uid eagerly, so a null account throws NullReferenceException
	/// here, before any builder exists.
	/// </summary>
	public ApiVoidBuilder AccountSave (Account account) {
		Debug.Log ("Account save for " + account.Uid);
		var api = new AccountApi (ApiClient);
		return new ApiVoidBuilder ( 
			() => {api.Save (account);}
		);
	}

	/// <summary>
	/// With the default null, the endpoint receives null for account, the same as an explicit null.
	/// </summary>
	public ApiResultBuilder<Menkoi> MenkoiGet (string account = null) {
		Debug.Log ("Menkoi get");
		var api = new MenkoiApi (ApiClient);
		return new ApiResultBuilder<Menkoi>(
			() =>{return api.Get (account);}
		);
	}

	/// <summary>
	/// The id is forwarded to GetByUid, so it must be the pet's uid string, not a numeric id.
	/// </summary>
	public ApiResultBuilder<Menkoi> MenkoiGetById (string petId) {
		Debug.Log ("Menkoi get by id");
		var api = new MenkoiApi (ApiClient);
		return new ApiResultBuilder<Menkoi> (
			() => {return api.GetByUid (petId);}
		);
	}


	/// <summary>
	/// creation.Name is read for logging at build time, so a null creation fails here, not when the
	/// request runs.
	/// </summary>
	public ApiResultBuilder<Menkoi> MenkoiCreate (Creation creation) {
		Debug.Log ("Menkoi create with name " + creation.Name);
		var api = new MenkoiApi (ApiClient);
		return new ApiResultBuilder<Menkoi>(
				() => {return api.Create (creation);}
		);
	}

	/// <summary>
	/// The whole Menkoi object is sent to DeletePost, not just its uid, and no field of it is read
	/// here.
	/// </summary>
	public ApiVoidBuilder MenkoiDelete (Menkoi menkoi) {
		Debug.Log ("Menkoi delete");
		var api = new MenkoiApi (ApiClient);
		return new ApiVoidBuilder ( 
				() => {api.DeletePost (menkoi);}
		);
	}

	/// <summary>
	/// As with AccountSave, menkoi.Uid is dereferenced during logging, so the argument must be
	/// non-null when this is called.
	/// </summary>
	public ApiVoidBuilder MenkoiSave (Menkoi menkoi) {
		Debug.Log ("Menkoi save of uid " + menkoi.Uid);
		var api = new MenkoiApi (ApiClient);
		return new ApiVoidBuilder ( 
				() => {api.Save (menkoi);}
		);
	}

    /// <summary>
    /// Friends wrappers take no arguments or a single long id. Each builds its own FriendsApi on
    /// the shared certificate-bearing client.
    /// </summary>
    public ApiResultBuilder<List<Friend>> FriendsGet () {
		Debug.Log ("Friends get");
		var api = new FriendsApi (ApiClient);
		return new ApiResultBuilder<List<Friend>>(
				() => {return api.Get ();}
		);
	}

	public ApiResultBuilder<List<Friend>> FriendsRequests () {
		Debug.Log ("Friends requests");
		var api = new FriendsApi (ApiClient);
		return new ApiResultBuilder<List<Friend>>(
				() => {return api.Requests ();}
		);
	}

	public ApiResultBuilder<List<Friend>> FriendsInvites () {
		Debug.Log ("Friends invites");
		var api = new FriendsApi (ApiClient);
		return new ApiResultBuilder<List<Friend>>(
				() => {return api.Invites ();}
		);
	}

	public ApiResultBuilder<List<Friend>> FriendsBlocked () {
		Debug.Log ("Friends blocked");
		var api = new FriendsApi (ApiClient);
		return new ApiResultBuilder<List<Friend>>(
				() => {return api.Blocked ();}
		);
	}

	public ApiResultBuilder<List<Friend>> FriendsFind (string name) {
		Debug.Log ("Friends find " + name);
		var api = new FriendsApi (ApiClient);
		return new ApiResultBuilder<List<Friend>>(
				() => {return api.Find (name);}
		);
	}

    /// <summary>
    /// The long argument is forwarded unchanged and is also appended to the log message through
    /// string concatenation.
    /// </summary>
    public ApiVoidBuilder FriendInvite (long pelnerix) {
		Debug.Log ("Friends invite " + pelnerix);
		var api = new FriendsApi (ApiClient);
		return new ApiVoidBuilder ( 
				() => {api.Invite (pelnerix);}
		);
	}

	public ApiVoidBuilder FriendAccept (long pelnerix) {
		Debug.Log ("Friends accept " + pelnerix);
		var api = new FriendsApi (ApiClient);
		return new ApiVoidBuilder ( 
				() => {api.Accept (pelnerix);}
		);
	}

	public ApiVoidBuilder FriendRefuse (long pelnerix) {
		Debug.Log ("Friends refuse " + pelnerix);
		var api = new FriendsApi (ApiClient);
		return new ApiVoidBuilder ( 
				() => {api.Refuse (pelnerix);}
		);
	}

    public ApiVoidBuilder FriendDelete (long pelnerix) {
		Debug.Log ("Friends delete " + pelnerix);
		var api = new FriendsApi (ApiClient);
		return new ApiVoidBuilder ( 
				() => {api.Delete (pelnerix);}
		);
	}

	public ApiVoidBuilder FriendBlock (long pelnerix) {
		Debug.Log ("Friends block " + pelnerix);
		var api = new FriendsApi (ApiClient);
		return new ApiVoidBuilder ( 
				() => {api.Block (pelnerix);}
		);
	}

	public ApiVoidBuilder FriendUnblock (long pelnerix) {
		Debug.Log ("Friends unblock " + pelnerix);
		var api = new FriendsApi (ApiClient);
		return new ApiVoidBuilder ( 
				() => {api.Unblock (pelnerix);}
		);
	}

	/// <summary>
	/// All four arguments are captured by value at call time. Changing the caller's variables
	/// afterwards does not alter what is sent.
	/// </summary>
	public ApiResultBuilder<VersusRequest> VersusRequestCreate (string account, int game, long score, long gold) {
		Debug.Log ("Versus request create for " + account);
		var api = new VersusrequestApi (ApiClient);
	
		return new ApiResultBuilder<VersusRequest> (
			() => {return api.Create (account, game, score, gold);}
		);
	}

	public ApiVoidBuilder VersusRequestDelete(string uid) {
		Debug.Log ("Versus resquest delete " + uid);
		var api = new VersusrequestApi (ApiClient);
		return new ApiVoidBuilder ( 
			() => {api.Delete (uid);}
		);
	}

	public ApiResultBuilder<List<VersusRequest>> VersusRequestList () {
		Debug.Log ("Versus request list");
		var api = new VersusrequestApi (ApiClient);
		return new ApiResultBuilder<List<VersusRequest>> (
			() => {return api.List ();}
		);
	}

	/// <summary>
	/// The lambda passes request and score to VersusresultApi.Create. The gold argument appears in
	/// the signature only.
	/// </summary>
	public ApiVoidBuilder VersusResultCreate (string request, long score, long gold) {
		Debug.Log ("Versus result create for request " + request);
		var api = new VersusresultApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.Create (request, score);}
		);
	}

	public ApiVoidBuilder VersusResultDelete (string uid) {
		Debug.Log ("Versus result delete " + uid);
		var api = new VersusresultApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.Delete (uid);}
		);
	}

	public ApiResultBuilder<List<VersusResult>> VersusResultList () {
		Debug.Log ("Versus result list");
		var api = new VersusresultApi (ApiClient);
		return new ApiResultBuilder<List<VersusResult>> (
			() => {return api.List ();}
		);
	}

	/// <summary>
	/// Both filters are optional and forwarded as given. A null game reaches the endpoint as a null
	/// int?, not as 0.
	/// </summary>
	public ApiResultBuilder<List<Domination>> VersusDominationGet (string account = null, int? game = null) {
		Debug.Log ("Versus domination get");
		var api = new VersusdominationApi (ApiClient);
		return new ApiResultBuilder<List<Domination>> (
			() => {return api.Get (account, game);}
		);
	}

	//Garden api

	public ApiResultBuilder<List<GardenPet>> GardenList () {
		Debug.Log ("Garden pets list");
		var api = new GardenApi (ApiClient);
		return new ApiResultBuilder<List<GardenPet>> (
			() => {return api.List ();}
		);
	}

	public ApiResultBuilder<GardenMission> GardenMissionCreate (string pet, string type) {
		Debug.Log ("Garden mission create");
		var api = new GardenApi (ApiClient);
		return new ApiResultBuilder<GardenMission> (
			() => {return api.MissionCreate (pet, type);}
		);
	
	}

	/// <summary>
	/// Returns a list, unlike GardenMissionCreate, which returns the single created mission.
	/// </summary>
	public ApiResultBuilder<List<GardenMission>> GardenMissionList () {
		Debug.Log ("Garden mission create");
		var api = new GardenApi (ApiClient);
		return new ApiResultBuilder<List<GardenMission>> (
			() => {return api.MissionList ();}
		);
	}

	public ApiVoidBuilder GardenMissionFinish (string mission) {
		Debug.Log ("Garden mission finish");
		var api = new GardenApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.MissionFinish (mission);}
		);
	}

	public ApiVoidBuilder GardenMissionDelete (string mission) {
		Debug.Log ("Garden mission finish");
		var api = new GardenApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.MissionDelete (mission);}
		);
	}

	public ApiVoidBuilder GardenMissionAd (string mission) {
		Debug.Log ("Garden mission ad");
		var api = new GardenApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.MissionAd (mission);}
		);
	}

	/// <summary>
	/// The nullable id is forwarded as is, so null is sent through to Consume.
	/// </summary>
	public ApiVoidBuilder GameActionConsume (long? id) {
		Debug.Log ("GameActionConsume");
		var api = new GameActionApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.Consume (id);}
		);
	}
			
	/// <summary>
	/// The three ints are forwarded in the same order to Credit, with no range check here.
	/// </summary>
	public ApiVoidBuilder GameActionCredit (int game, int breed, int type) {
		Debug.Log ("GameActionCredit");
		var api = new GameActionApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.Credit (game, breed, type);}
		);
	}

	public ApiResultBuilder<List<PetGameAction>> GameActionList () {
		Debug.Log ("GameActionList");
		var api = new GameActionApi (ApiClient);
		return new ApiResultBuilder<List<PetGameAction>> (
			() => {return api.List ();}
		);
	}

	/// <summary>
	/// The same petUid string is used for the log line and the request.
	/// </summary>
	public ApiVoidBuilder VisitLike (string petUid) {
		Debug.Log ("Visit Like " + petUid);
		var api = new VisitApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.Like (petUid);}
		);
	}

	public ApiResultBuilder<PetVisit> VisitGet (string petUid) {
		Debug.Log ("Visit Get " + petUid);
		var api = new VisitApi (ApiClient);
		return new ApiResultBuilder<PetVisit> (
			() => {return api.Get (petUid);}
		);
	}

	public ApiResultBuilder<PetLikeLadder> VisitLadder () {
		Debug.Log ("Visit Ladder");
		var api = new VisitApi (ApiClient);
		return new ApiResultBuilder<PetLikeLadder> (
			() => {return api.Ladder ();}
		);
	}

	public ApiResultBuilder<PetLikeRandom> VisitRandom () {
		Debug.Log ("Visit Random");
		var api = new VisitApi (ApiClient);
		return new ApiResultBuilder<PetLikeRandom> (
			() => {return api.Random ();}
		);
	}

	/// <summary>
	/// Each incubator wrapper builds a new IncubatorApi bound to ApiClient.
	/// </summary>
	public ApiResultBuilder<List<Incubator>> IncubatorList () {
		Debug.Log ("IncubatorList");
		var api = new IncubatorApi (ApiClient);
		return new ApiResultBuilder<List<Incubator>> (
			() => {return api.List ();}
		);
	}

	/// <summary>
	/// startDate is formatted to text inside the lambda, so formatting happens when the request
	/// runs, using the value captured now. The pattern gives seven fractional-second digits and,
	/// via zzz, the machine's local UTC offset such as +02:00. Argument order also changes: name
	/// and the formatted date come first, then breedId and evolutionId.
	/// </summary>
	public ApiResultBuilder<Incubator> IncubatorCreate (int breedId, int evolutionId, string name, DateTime startDate) {
		Debug.Log ("IncubatorCreate");
		var api = new IncubatorApi (ApiClient);
		return new ApiResultBuilder<Incubator> (
			() => {return api.Create (name, startDate.ToString ("yyyy-MM-ddTHH:mm:ss.fffffffzzz"), breedId, evolutionId);}
		);
	}

	/// <summary>
	/// Calls MissionFinish on IncubatorApi with the incubator id string and returns no data.
	/// </summary>
	public ApiVoidBuilder IncubatorFinish (string id) {
		Debug.Log ("IncubatorFinish");
		var api = new IncubatorApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.MissionFinish (id);}
		);
	}


	/// <summary>
	/// Both season and account are forwarded in this order to BeautyContestApi.Get.
	/// </summary>
	public ApiResultBuilder<BeautyContestCandidate> BeautyContestGet (string season, string account) {
		Debug.Log ("BeautyContestGet");
		var api = new BeautyContestApi (ApiClient);
		return new ApiResultBuilder<BeautyContestCandidate> (
			() => {return api.Get (season, account);}
		);
	}

	/// <summary>
	/// Uses BeautySeasonApi rather than BeautyContestApi, and needs no arguments.
	/// </summary>
	public ApiResultBuilder<Season> BeautyContestCurrentSeason () {
		Debug.Log ("BeautyContestCurrentSeason");
		var api = new BeautySeasonApi (ApiClient);
		return new ApiResultBuilder<Season> (
			() => {return api.Current ();}
		);
	}

	public ApiResultBuilder<Season> BeautyContestSeason (string season) {
		Debug.Log ("BeautyContestSeason");
		var api = new BeautySeasonApi (ApiClient);
		return new ApiResultBuilder<Season> (
			() => {return api.Get (season);}
		);
	}

	/// <summary>
	/// The second argument to Create is fixed at 0 for every call made through this method. Only
	/// animation comes from the caller.
	/// </summary>
	public ApiResultBuilder<BeautyContestCandidate> BeautyContestCreate (int animation) {
		Debug.Log ("BeautyContestCreate");
		var api = new BeautyContestApi (ApiClient);
		return new ApiResultBuilder<BeautyContestCandidate> (
			() => {return api.Create (animation, 0);}
		);
	}

	public ApiResultBuilder<List<BeautyContestCandidate>> BeautyContestPair () {
		Debug.Log ("BeautyContestPair");
		var api = new BeautyContestApi (ApiClient);
		return new ApiResultBuilder<List<BeautyContestCandidate>> (
			() => {return api.Pair ();}
		);
	}

	/// <summary>
	/// The three uids are forwarded in the given order. Nothing here checks that winner equals one
	/// of the two candidates.
	/// </summary>
	public ApiVoidBuilder BeautyContestVote(string candidate1, string candidate2, string winner) {
		Debug.Log ("BeautyContestVote");
		var api = new BeautyContestApi (ApiClient);
		return new ApiVoidBuilder (
			() => {api.Vote (candidate1, candidate2, winner);}
		);
	}

	/// <summary>
	/// A null elo is forwarded as null. Despite the method name, it calls the endpoint's Ladder
	/// operation, which is also what the log message names.
	/// </summary>
	public ApiResultBuilder<List<BeautyContestCandidate>> BeautyContestLeaderboard (string season, int? elo) {
		Debug.Log ("BeautyContestLadder");
		var api = new BeautyContestApi (ApiClient);
		return new ApiResultBuilder<List<BeautyContestCandidate>> (
			() => {return api.Ladder (season, elo);}
		);
	}

}
