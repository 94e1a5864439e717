/// <summary>
/// One segment of the wheel: its reward kind and its relative weight in the draw.
/// </summary>
public class SpinWheelReward
{
    public SpinWheelRewardType RewardType;
    public float DropRate;
}
