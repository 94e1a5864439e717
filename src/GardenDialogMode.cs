/// <summary>
/// What the garden screen shows under the picked pet: the pet alone, or its mission actions.
/// </summary>
public enum GardenDialogMode
{
    Garden,
    Actions
}
