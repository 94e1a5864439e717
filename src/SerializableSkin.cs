using System;

/// <summary>
/// One equipped skin: its slot and the item that fills it.
/// </summary>
[Serializable]
public class SerializableSkin
{
    public SkinType SkinType;
    public int ItemId;
}
