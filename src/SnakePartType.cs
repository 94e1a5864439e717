/// <summary>
/// Parts of the snake: its head, body parts and the black bomb part.
/// </summary>
public enum SnakePartType
{
    HEAD,
    BODY,
    BLACK
}
