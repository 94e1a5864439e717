/*
 * Marker type for the goal object; it contains no code.
 */
using UnityEngine;

public class InfiniteJumpGoal : MonoBehaviour 
{
}
