/*
 * Sends analytics events to the game backend. Each event class carries its payload as public
 * fields, whose JSON names come from JsonProperty attributes, plus an EventId that picks the event
 * type. Send serializes the whole object with Json.NET and posts it with that id, but only when
 * the connection type is Online; the outcome is logged, and callers get no result. Account and pet
 * ids are filled by field initializers, so they are read from the current account and pet when the
 * event object is created.
 */
using IO.Swagger.Api;
using Newtonsoft.Json;
using UnityEngine;

public class DataAnalyzeManager
{
	public static readonly DataAnalyzeManager Instance=new DataAnalyzeManager();

	/// <summary>
	/// The request is built, given success and error logging callbacks, and then started with
	/// Call(). A failure is logged as a warning and is not retried.
	/// </summary>
	public void Send(DataEvent data)
	{
		// When not online, events are dropped rather than queued.
		if(ConnectionType.Instance.Type != ConnectionType.CType.Online)return;
		// Json.NET includes public readonly fields, so AccountId and PetId are serialized along
		// with the settable fields.
		var dataStr = JsonConvert.SerializeObject(data);
		PelnerixApi.Instance.GameSendEvent(data.EventId(), dataStr)
		.OnSuccess(()=>{
			Debug.Log("[DATA EVENT] Sent : " + data.GetType() + dataStr);
		})
		.OnError((e)=>{
			Debug.LogWarning("[DATA EVENT] Error : " + data.GetType() + dataStr + " => " + e);
		}).Call();
	}
}

public class BuyItem : DataEvent
{
    [JsonProperty("article_id")]public int ItemId;
	[JsonProperty("article_price_kamas")]public int SoftPrice;
	[JsonProperty("article_price_gems")]public int HardPrice;
	/// <summary>
	/// This initializer runs at construction, so the account singleton must be ready before any
	/// event is created.
	/// </summary>
	[JsonProperty("account_id")]public readonly long AccountId = PelnerixAccount.Instance.Id();

    /// <summary>
    /// Each class returns its own fixed id, and all ids in these classes are distinct; Send passes
    /// the id alongside the JSON.
    /// </summary>
    public int EventId() => 625;
}
public class BuyGems : DataEvent
{
	[JsonProperty("buy_gems_quantity")]public int GemsQty;
	[JsonProperty("account_id")]public readonly long AccountId = PelnerixAccount.Instance.Id();

    public int EventId() => 626;
}

public class BuyKamas : DataEvent
{
	[JsonProperty("buy_kamas_quantity")] public int KamaQty;
	/// <summary>
	/// Here HardPrice is written under spend_gems_quantity, while BuyItem writes HardPrice under
	/// article_price_gems. The same field name therefore maps to different JSON keys in different
	/// classes.
	/// </summary>
	[JsonProperty("spend_gems_quantity")] public int HardPrice;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();

	public int EventId() => 627;
}

public class OpenGift : DataEvent
{
	[JsonProperty("day_number")] public int Day;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();

	public int EventId() => 628;
}
public class PetSleeping : DataEvent
{
	[JsonProperty("account_id")]public readonly long AccountId = PelnerixAccount.Instance.Id();
	/// <summary>
	/// Reads the current pet's Uid when the event is built, so
	/// GameHandler.Instance.PetDataController must be non-null at that moment or construction
	/// throws.
	/// </summary>
	[JsonProperty("pet_id")]public readonly string PetId = GameHandler.Instance.PetDataController.Uid;
	public int EventId() => 645;
}

public class PetWakeUp : DataEvent
{
	[JsonProperty("account_id")]public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")]public readonly string PetId = GameHandler.Instance.PetDataController.Uid;
	public int EventId() => 643;
}

/// <summary>
/// PetWishCare and PetRefuseAction share the same four descriptive fields; PetWish swaps action for
/// the wish_realized flag.
/// </summary>
public class PetWishCare : DataEvent
{
	[JsonProperty("category")] public string Category;
	[JsonProperty("article_id")] public int Item;
	[JsonProperty("orientation")] public string Orientation;
	[JsonProperty("action")] public string Action;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] public readonly string PetId = GameHandler.Instance.PetDataController.Uid;

	public int EventId() => 648;
}
public class MiniGameAchievement : DataEvent
{
	[JsonProperty("mini_game_id")] public int Game;
	[JsonProperty("achievement_id")] public int Achievement;
	[JsonProperty("achievement_completion")] public float Completion;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] public readonly string PetId = GameHandler.Instance.PetDataController.Uid;

	public int EventId() => 622;
}
public class MiniGameEnd : DataEvent
{
	[JsonProperty("mini_game_id")] public int Game;
	[JsonProperty("mini_game_level")] public int Level;
	[JsonProperty("completion_rate")] public float Completion;
	[JsonProperty("score")] public int Score;
	[JsonProperty("win_kamas")] public int Kamas;
	[JsonProperty("bonus_used_quantity")] public int BonusCount;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] public readonly string PetId = GameHandler.Instance.PetDataController.Uid;

	public int EventId() => 621;
}
public class PetCare : DataEvent
{
	[JsonProperty("article_id")] public int ItemId;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] public readonly string PetId = GameHandler.Instance.PetDataController.Uid;

	public int EventId() => 623;
}
public class PetDress : DataEvent
{
	[JsonProperty("article_id")] public int ItemId;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] public readonly string PetId = GameHandler.Instance.PetDataController.Uid;

	public int EventId() => 649;
}
public class PetRefuseAction : DataEvent
{
	[JsonProperty("category")] public string Category;
	[JsonProperty("article_id")] public int Item;
	[JsonProperty("orientation")] public string Orientation;
	[JsonProperty("action")] public string Action;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] public readonly string PetId = GameHandler.Instance.PetDataController.Uid;

	public int EventId() => 647;
}
public class PetRemovePoo : DataEvent
{
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] public readonly string PetId = GameHandler.Instance.PetDataController.Uid;

	public int EventId() => 646;
}
public class PetUndress : DataEvent
{
	[JsonProperty("article_id")] public int ItemId;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] public readonly string PetId = GameHandler.Instance.PetDataController.Uid;

	public int EventId() => 650;
}
public class PetWish : DataEvent
{
	[JsonProperty("category")] public string Category;
	[JsonProperty("article_id")] public int Item;
	[JsonProperty("orientation")] public string Orientation;
	[JsonProperty("wish_realized")] public bool Realized;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] public readonly string PetId = GameHandler.Instance.PetDataController.Uid;

	public int EventId() => 624;
}
/// <summary>
/// Rewards of several kinds go in one event, and any reward field left unset is serialized as 0.
/// </summary>
public class AccountAchievement : DataEvent
{
	[JsonProperty("achievement_id")] public int AchievementId;
	[JsonProperty("kamas_quantity")] public int KamasQuantity;
	[JsonProperty("gems_quantity")] public int GemsQuantity;
	[JsonProperty("article_id")] public int ArticleId;
	[JsonProperty("token_quantity")] public int TokenQuantity;
	[JsonProperty("account_id")] public readonly long AccountId = PelnerixAccount.Instance.Id();

	public int EventId() => 654;
}
