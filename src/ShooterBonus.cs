/*
 * Describes one timed pet power-up: a duration counted down per frame, plus callbacks run when it
 * starts and ends. The static factory builds each supported type with its own duration, cooldown,
 * effect callbacks and an IsNeeded check that reads the pet singleton. A caller starts a bonus
 * once, then calls Update every frame until it returns true, when the bonus is finished.
 */
using System;
using System.Collections;
using Pelnerix.OMG.Audio;
using UnityEngine;

public class ShooterBonus
{
    public float Duration;
    public Func<bool> IsNeeded = () => true;
    public Action<ShooterPet> OnEnd;
    Action<ShooterPet> OnStart;
    public float Cooldown;
    public ShooterBonusType Type;

    private float _timer;

    public void Start(ShooterPet pet)
    {
        // Reset comes first so the countdown holds the full Duration before the start effect runs.
        Reset();
        OnStart(pet);
    }

    /// <summary>
    /// Also called when the same bonus is collected again, which restarts the full duration without
    /// rerunning OnStart.
    /// </summary>
    public void Reset()
    {
        _timer = Duration;
    }

    public bool Update(ShooterPet pet)
    {
        // An infinite Duration reports finished on the first Update and never calls OnEnd; the
        // effect lasts through whatever OnStart spawned, such as a shield.
        if (float.IsPositiveInfinity(_timer))
            return true;
        // Finite example: Magnet's 100 seconds drain by frame time, and on the frame the timer
        // reaches zero OnEnd runs and true is returned.
        _timer -= Time.deltaTime;
        if (_timer > 0f)
            return false;
        OnEnd(pet);
        return true;
    }

    /// <summary>
    /// Types without a case here, such as Satelites, yield null.
    /// </summary>
    public static ShooterBonus CreatBonusFromType(ShooterBonusType type)
    {
        switch (type)
        {
            // Invincibility is offered only when the pet has no shield and the game is not in
            // versus mode.
            case ShooterBonusType.Invincincibility:
                return new ShooterBonus
                {
                    Type = type,
                    Duration = float.PositiveInfinity,
                    Cooldown = 10f,
                    OnStart = (r => { r.SpawnShield(ShieldType.CLASSIC); }),
                    OnEnd = (r => { }),
                    IsNeeded = () => !ShooterPet.Instance.HasShield && !ShooterGameHandler.Instance.VersusMode,
                };
            case ShooterBonusType.Freeze:
                return new ShooterBonus
                {
                    Type = type,
                    Duration = float.PositiveInfinity,
                    Cooldown = 10f,
                    OnStart = (r =>
                    {
                        AudioManager.Play("event:/GAME/Bulb-Attack/GAM_Bulb_BonusClock");
                        r.SpawnShield(ShieldType.FREEZE);
                    }),
                    OnEnd = (r => { }),
                    IsNeeded = () => !ShooterPet.Instance.HasShield,
                };
            case ShooterBonusType.Magnet:
                return new ShooterBonus
                {
                    Type = type,
                    Duration = 100f,
                    Cooldown = 5f,
                    OnStart = (r =>
                    {
                        ShooterBoard.Instance.CoinMagnetActive = true;
                        r.SetMagnetActive(true);
                        AudioManager.Play("event:/GAME/Bulb-Attack/GAM_Bulb_BonusMagnet");
                    }),
                    OnEnd = (r =>
                    {
                        ShooterBoard.Instance.CoinMagnetActive = false;
                        r.SetMagnetActive(false);
                    }),
                    IsNeeded = () => !ShooterPet.Instance.HasActiveBonus(ShooterBonusType.Magnet),
                };
            case ShooterBonusType.Shoot:
                return new ShooterBonus
                {
                    Type = type,
                    Duration = 20f,
                    Cooldown = 10f,
                    OnStart = (r =>
                    {
                        r.OnSpawnSatelite();
                    }),
                    OnEnd = (r =>
                    {
                        r.OnDeSpawnSatelite();
                    }),
                    IsNeeded = () => !ShooterPet.Instance.HasActiveBonus(ShooterBonusType.Shoot),
                };
            case ShooterBonusType.Life:
                return new ShooterBonus
                {
                    Type = type,
                    Duration = float.PositiveInfinity,
                    Cooldown = 15f,
                    OnStart = (r => { r.OnHeartBonus(); }),
                    OnEnd = (r => { }),
                    IsNeeded = () => ShooterPet.Instance.Life < ShooterPet.MaxLife,
                };
            default:
                return null;
        }
    }

    #region Coroutines

    /// <summary>
    /// Ramps SpeedFactor up by 2 per second, one step per frame, and pins it at exactly 4; from 1
    /// this takes 1.5 seconds.
    /// </summary>
    static IEnumerator StartSpeedCoroutine()
    {
        while (ShooterGameHandler.Instance.SpeedFactor < 4)
        {
            ShooterGameHandler.Instance.SpeedFactor += Time.deltaTime * 2f;
            yield return new WaitForEndOfFrame();
        }

        ShooterGameHandler.Instance.SpeedFactor = 4;
    }

    static IEnumerator StopSpeedCoroutine(ShooterPet pet)
    {
        while (ShooterGameHandler.Instance.SpeedFactor > 1)
        {
            // Shrinks by 5 percent per frame; from 4 it takes 28 frames to fall to 1 or below.
            ShooterGameHandler.Instance.SpeedFactor *= 0.95f;
            yield return new WaitForEndOfFrame();
        }

        ShooterGameHandler.Instance.SpeedFactor = 1;
        pet.Invincible = false;
        // Destroy is only scheduled 0.5 seconds out, so the object still exists to receive the
        // close trigger on the next line.
        UnityEngine.Object.Destroy(pet.InvincibleParticlesGameObject, 0.5f);
        pet.InvincibleParticlesGameObject.GetComponent<Animator>().SetTrigger("close");
    }

    #endregion
}
