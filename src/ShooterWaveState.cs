/// <summary>
/// Phase of the shooter's wave controller: BEGIN while a wave is announced, RUNNING while it plays, END after the last wave.
/// </summary>
public enum ShooterWaveState
{
    BEGIN,
    RUNNING,
    END
}
