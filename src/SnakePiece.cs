using UnityEngine;

/// <summary>
/// Anything that stands in a cell of the snake board: a part of the snake or a bonus. X and Y
/// are its cell (set by the cell that holds it), Direction the way it moves.
/// </summary>
public class SnakePiece : MonoBehaviour
{
    [HideInInspector]
    public int X;
    [HideInInspector]
    public int Y;
    [HideInInspector]
    public Vector2 Direction;
    [HideInInspector]
    public bool Dying;

    /// <summary>
    /// Called when this piece enters a cell that holds another piece.
    /// </summary>
    public virtual void OnTouchPiece(SnakePiece snakePiece)
    {
    }
}
