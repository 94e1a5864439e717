using System;
using UnityEngine;

/// <summary>
/// A room background, drawn as four layers.
/// </summary>
[Serializable]
public class BackgroundItemInfo : ItemInfo
{
    public Sprite BackgroundTexture1;
    public Sprite BackgroundTexture2;
    public Sprite BackgroundTexture3;
    public Sprite BackgroundTexture4;
}
