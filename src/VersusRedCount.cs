/// <summary>
/// Once a second, shows the badge with the total of waiting requests plus results, or hides it with
/// alpha 0 when that total is zero.
/// </summary>
public class VersusRedCount : UiRedCount
{
	protected override void Awake()
	{
		base.Awake();
		InvokeRepeating("UpdateFlappy", 0, 1);
	}

	void UpdateFlappy()
	{
		var countWaitings = VersusRequestManager.Instance.Requests().Count;
		var countResults = VersusResultManager.Instance.Results().Count;
		var count = countWaitings + countResults;
		if (count <= 0)
		{
			Cg.alpha = 0;
			return;
		}

		Cg.alpha = 1;
		Count = count;
	}
}
