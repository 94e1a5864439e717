/// <summary>
/// Kind of a catalogue item. Written by name in the item data; ItemInfo.CreateItemType maps each
/// value to its ItemInfo subclass.
/// </summary>
public enum ItemType
{
    None,
    Food,
    Treatment,
    Skin,
    Decoration,
    Background,
    KamasPack,
    GemsPack,
    TokenPack,
    Incubator
}
