/*
 * Records a visit to another player's account, sent with the local account id read at
 * construction.
 */
using Newtonsoft.Json;

public class VisitFriend : DataEvent
{

	[JsonProperty("external_account_id")] 
	public long Friend;
	[JsonProperty("account_id")] 
	public readonly long AccountId = PelnerixAccount.Instance.Id();

	public int EventId()
	{
		return 642;
	}
}
