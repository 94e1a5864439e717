/// <summary>
/// Where a decoration stands in the pet's room.
/// </summary>
public enum DecorationType
{
    FLOOR,
    POO,
    TOP
}
