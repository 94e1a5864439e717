/*
 * Payload carrying only the account id read at construction, under event id 613.
 */
using Newtonsoft.Json;

public class TutoStart : DataEvent
{

	[JsonProperty("account_id")] 
	public readonly long AccountId = PelnerixAccount.Instance.Id();
	
	public int EventId()
	{
		return 613;
	}
}
