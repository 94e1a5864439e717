/// <summary>
/// The pet's skin slots. The pet counts as fully dressed when every slot is equipped.
/// </summary>
public enum SkinType
{
    HEAD,
    FACE,
    ACCESSORY
}
