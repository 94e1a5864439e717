using UnityEngine;

/// <summary>
/// Shows poos at saved positions on a contest picture. Each spawned poo is a child object whose
/// look follows the pet's poo item.
/// </summary>
public class PooDisplayer : MonoBehaviour
{
    public PooView SpawnPoo(SerializableVector3 position)
    {
        var poo = new GameObject("Poo");
        poo.transform.SetParent(transform, false);
        poo.transform.localPosition = new Vector3(position.X, position.Y, position.Z);
        return poo.AddComponent<PooView>();
    }
}
