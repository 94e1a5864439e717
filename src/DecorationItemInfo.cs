using System;

/// <summary>
/// A decoration of the pet's room; its Icon is the sprite placed in the room.
/// </summary>
[Serializable]
public class DecorationItemInfo : ItemInfo
{
    public DecorationType DecorationType;
}
