/// <summary>
/// Length of a garden mission in hours. The name is sent to the server and parsed back; the value
/// (0 to 3) scales the loot.
/// </summary>
public enum GardenMissionType
{
    H2 = 0,
    H6 = 1,
    H12 = 2,
    H24 = 3
}
