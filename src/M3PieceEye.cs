/*
 * Holds inspector-assigned references to a left and a right eye object.
 */
using UnityEngine;

public class M3PieceEye : MonoBehaviour
{
    public GameObject LeftEye;
    public GameObject RightEye;
}
