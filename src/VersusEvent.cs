/*
 * Four payloads for a versus match: start, accepted, refused and result. They share the versus_id
 * and mini_game_id keys, and each class has its own EventId (638 to 641). Every class except the
 * result event reads the local account id when constructed.
 */
using Newtonsoft.Json;

public class VersusAccepted : DataEvent
{

	[JsonProperty("versus_id")] 
	public string Request;
	[JsonProperty("mini_game_id")] 
	public int Game;
	[JsonProperty("account_id")] 
	public readonly long AccountId = PelnerixAccount.Instance.Id();

	public int EventId()
	{
		return 639;
	}
}

public class VersusRefused : DataEvent
{

	[JsonProperty("versus_id")] 
	public string Request;
	[JsonProperty("mini_game_id")] 
	public int Game;
	[JsonProperty("account_id")] 
	public readonly long AccountId = PelnerixAccount.Instance.Id();

	public int EventId()
	{
		return 640;
	}
}

/// <summary>
/// Has no account initializer. The winner and loser ids, scores and amounts are all set by the
/// creator.
/// </summary>
public class VersusResultEvent : DataEvent
{

	[JsonProperty("versus_id")] 
	public string Request;
	[JsonProperty("mini_game_id")] 
	public int Game;
	[JsonProperty("winner_account_id")] 
	public long AccountWin;
	[JsonProperty("loser_account_id")] 
	public long AccountLose;
	[JsonProperty("winner_score")] 
	public long ScoreWin;
	[JsonProperty("loser_score")] 
	public long ScoreLose;
	[JsonProperty("winner_kamas_quantity")] 
	public long KamaWin;
	[JsonProperty("loser_kamas_quantity")] 
	public long KamaLose;
	public int EventId()
	{
		return 641;
	}
}

public class VersusStart : DataEvent
{

	[JsonProperty("versus_id")] 
	public string Request;
	[JsonProperty("mini_game_id")] 
	public int Game;
	/// <summary>
	/// The other player's account id, set by the creator, next to the local one.
	/// </summary>
	[JsonProperty("external_account_id")] 
	public long AccountTo;
	[JsonProperty("account_id")] 
	public readonly long AccountId = PelnerixAccount.Instance.Id();

	public int EventId()
	{
		return 638;
	}
}
