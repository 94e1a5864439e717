using System;
using UnityEngine;

/// <summary>
/// A saved position (a poo on the ground). Compared by reference, so a caller removes the very
/// instance it got from the list.
/// </summary>
[Serializable]
public class SerializableVector3
{
    public float X;
    public float Y;
    public float Z;

    public SerializableVector3()
    {
    }

    public SerializableVector3(float x, float y, float z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public Vector3 ToVector3()
    {
        return new Vector3(X, Y, Z);
    }
}
