using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the snake board and the pieces standing in it.
/// </summary>
public class SnakeCell : MonoBehaviour
{
    [HideInInspector]
    public int X;
    [HideInInspector]
    public int Y;

    private readonly List<SnakePiece> _containing = new List<SnakePiece>();

    public void AddContaining(SnakePiece piece)
    {
        piece.X = X;
        piece.Y = Y;
        SnakePart part = piece as SnakePart;
        if(part != null)
        {
            // The name tells the part and its cell, e.g. HEAD5_4.
            part.name = part.SnakePartType.ToString() + X + "_" + Y;
        }

        if(!_containing.Contains(piece))
        {
            _containing.Add(piece);
        }
    }

    public void RemoveContaining(SnakePiece piece)
    {
        _containing.Remove(piece);
    }

    public bool IsEmpty()
    {
        _containing.RemoveAll(piece => piece == null || piece.Dying);
        return _containing.Count == 0;
    }

    /// <summary>
    /// A bonus first (it is collected), then a part of the snake; dying or destroyed pieces do
    /// not count.
    /// </summary>
    public SnakePiece GetMostValuableContainingPiece()
    {
        _containing.RemoveAll(piece => piece == null || piece.Dying);
        SnakePiece best = null;
        foreach(SnakePiece piece in _containing)
        {
            if(piece is SnakeBonus)
            {
                return piece;
            }

            if(best == null)
            {
                best = piece;
            }
        }

        return best;
    }
}
