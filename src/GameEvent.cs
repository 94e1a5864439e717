/*
 * Defines two event payloads whose JsonProperty names set their serialized keys. Each has an
 * EventId that returns a fixed number. StepPetLife fills most of its fields from field
 * initializers, so one instance records the pet's stats at the moment it is constructed.
 */
using System;
using Newtonsoft.Json;

/// <summary>
/// Wheel spin event, id 629. AccountId is read from PelnerixAccount when the event is created, so
/// the account must already be set by then.
/// </summary>
public class PlayWheel : DataEvent
{
	/// <summary>
	/// These four fields have no initializer and keep their defaults unless the creator assigns
	/// them.
	/// </summary>
	[JsonProperty("wheel_id")] 
	public string Wheel;
	[JsonProperty("kamas_quantity")] 
	public int Kamas;
	[JsonProperty("gems_quantity")] 
	public int Gems;
	[JsonProperty("article_id")] 
	public int Item;
	[JsonProperty("account_id")] 
	public readonly long AccountId = PelnerixAccount.Instance.Id();
	public int EventId()
	{
		return 629;
	}
}

public class StepPetLife : DataEvent
{

	public enum PetStatus
	{
		Sick,
		Evolve,
		Dead
	}

	public enum PetDeath
	{
		No
	}

	[JsonProperty("pet_trend_lovely")] 
	public readonly float SkinBeauty;
	[JsonProperty("change_date")] 
	public DateTime Time;
	[JsonProperty("pet_status")] 
	public string Status;
	[JsonProperty("pet_death_reason")] 
	public string Death;
	/// <summary>
	/// Initializers run at construction. GameHandler's PetDataController and its
	/// CurrentLocalEvolution must exist by then, or construction throws NullReferenceException.
	/// </summary>
	[JsonProperty("account_id")] 
	public readonly long AccountId = PelnerixAccount.Instance.Id();
	[JsonProperty("pet_id")] 
	public readonly string PetId = GameHandler.Instance.PetDataController.Uid;
	[JsonProperty("pet_age")] 
	public readonly AgeType Age = GameHandler.Instance.PetDataController.CurrentLocalEvolution.AgeType;
	[JsonProperty("pet_orientation")] 
	public readonly EvolutionType Evolution = GameHandler.Instance.PetDataController.CurrentLocalEvolution.EvolutionType;
	[JsonProperty("pet_cumulate_brakmar")]
	public readonly float Malice = GameHandler.Instance.PetDataController.Malice;
	[JsonProperty("pet_cumulate_bonta")] 
	public readonly float Kindness = GameHandler.Instance.PetDataController.Kindness;
	[JsonProperty("pet_cumulate_dirty")] 
	public readonly float DirtinessTendency = GameHandler.Instance.PetDataController.DirtinessTendency;
	[JsonProperty("pet_cumulate_lovely")] 
	public readonly float Beauty = GameHandler.Instance.PetDataController.Beauty;
	[JsonProperty("pet_cumulate_big")] 
	public readonly float WeightTendency = GameHandler.Instance.PetDataController.WeightTendency;
	[JsonProperty("pet_trend_dirty")] 
	public readonly float Dirtiness = GameHandler.Instance.PetDataController.Dirtiness;
	[JsonProperty("pet_trend_big")] 
	public readonly float Weight = GameHandler.Instance.PetDataController.Weight;
	[JsonProperty("pet_sickness_id")] 
	public int Sick = GameHandler.Instance.PetDataController.GetSickStateId();

	/// <summary>
	/// The id 620 differs from the ids returned by each of the other event classes here.
	/// </summary>
	public int EventId()
	{
		return 620;
	}
}
