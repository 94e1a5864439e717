/// <summary>
/// Integer codes for eight notification kinds, numbered 0 to 7, with ALL_TYPES listing each one in
/// that order.
/// </summary>
public class NotificationTypes
{
    public const int HUNGRY = 0;
    public const int STARVING = 1;
    public const int HEALTH = 2;
    public const int DEATH = 3;
    public const int ILLNESS = 4;
    public const int SLEEP = 5;
    public const int EVOLUTION = 6;
    public const int YELLING = 7;

    public static readonly int[] ALL_TYPES = { HUNGRY, STARVING, HEALTH, DEATH, ILLNESS, SLEEP, EVOLUTION, YELLING };
}
