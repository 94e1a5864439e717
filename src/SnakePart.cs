using Pelnerix.OMG.Audio;
using UnityEngine;

/// <summary>
/// A part of the snake. The head decides what happens when it enters a cell: a bonus is collected
/// and the snake grows by one part; its own body kills it unless it is shielded.
/// </summary>
public class SnakePart : SnakePiece
{
    [HideInInspector]
    public SnakePartType SnakePartType;
    public GameObject Visual;
    public GameObject DeathFxPrefab;

    public override void OnTouchPiece(SnakePiece snakePiece)
    {
        if(SnakePartType != SnakePartType.HEAD || Dying)
        {
            return;
        }

        SnakeBonus bonus = snakePiece as SnakeBonus;
        if(bonus != null)
        {
            bonus.OnCollect();
            SnakeGameHandler.Instance.OnBonusCollected();
            return;
        }

        if(snakePiece is SnakePart && !SnakeGameHandler.Instance.Snake.IsInvulnerable())
        {
            SnakeGameHandler.Instance.OnSnakeDead();
        }
    }

    /// <summary>
    /// Removes the part from the snake and the board.
    /// </summary>
    public void OnDead()
    {
        Dying = true;
        Snake snake = SnakeGameHandler.Instance.Snake;
        snake.SnakeParts.Remove(this);
        SnakeGameHandler.Instance.SnakeBoard[X, Y].RemoveContaining(this);
        AudioManager.Play("event:/GAME/Snake/GAM_Snake_PartDestroy");
        Instantiate(DeathFxPrefab, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
