/*
 * Records a wheel action and the number of gems spent, together with the local account id read at
 * construction, under event id 652.
 */
using System;
using Newtonsoft.Json;

public class WheelRelaunch : DataEvent
{
	[JsonProperty("wheel_id")] 
	public string Wheel;
	[JsonProperty("action")] 
	public string Action;
	[JsonProperty("spend_gems_quantity")] 
	public int Gems;
	[JsonProperty("account_id")] 
	public readonly long AccountId = PelnerixAccount.Instance.Id();

	public int EventId()
	{
		return 652;
	}
}
