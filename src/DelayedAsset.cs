using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// A reference to a Resources asset that is loaded only when asked for: its path and its engine
/// type (a prefab unless told otherwise).
/// </summary>
[Serializable]
public class DelayedAsset
{
    public string Path = "";
    public string Type = "UnityEngine.GameObject";

    public Object Load()
    {
        return Resources.Load(Path, typeof(Object).Assembly.GetType(Type));
    }
}
