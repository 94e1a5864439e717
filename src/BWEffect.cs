using UnityEngine;

/// <summary>
/// Black-and-white screen effect on the main camera, shown while the goals of a round are
/// presented.
/// </summary>
[RequireComponent(typeof(Camera))]
public class BWEffect : MonoBehaviour
{
    public bool Active { get; private set; }

    public void Activate(bool active)
    {
        Active = active;
    }
}
