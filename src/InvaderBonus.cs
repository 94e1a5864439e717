/*
 * A power-up applied to an InvaderPet: OnStart runs when it begins and OnEnd when its time or
 * shots run out. Timed bonuses count _timer down from Duration in Update. Bonuses with
 * ShootCountConstraint ignore time and use Duration as a remaining shot count, which OnShoot
 * lowers. The pet holds the active bonuses and removes one when Update returns true or
 * HasShootLeft turns false; CreatBonusFromType builds each concrete bonus.
 */
using System;
using UnityEngine;

public class InvaderBonus
{
    public int Duration;
    private float _timer;

    public Action<InvaderPet> OnEnd;
    private Action<InvaderPet> OnStart;

    public InvaderBonusType Type;

    public bool ShootCountConstraint;

    /// <summary>
    /// Start must run before Update so that the timer is loaded; OnStart is set only by
    /// CreatBonusFromType.
    /// </summary>
    public void Start(InvaderPet pet)
    {
        Reset();
        OnStart(pet);
    }

    /// <summary>
    /// Only the timer is reloaded from Duration; for a shot-counted bonus, Duration has already
    /// been lowered by the shots fired.
    /// </summary>
    public void Reset()
    {
        _timer = Duration;
    }

    /// <summary>
    /// Returns true once the timer reaches zero or below, after running OnEnd; shot-counted bonuses
    /// never end here.
    /// </summary>
    public bool Update(InvaderPet pet)
    { 
        if (ShootCountConstraint)
        {
            return false;
        }
        _timer -= Time.deltaTime;
        if (_timer > 0)
        {
            return false;
        }
        OnEnd(pet);
        return true;
    }

    public void OnShoot(InvaderPet pet)
    {
        if (!ShootCountConstraint)
        {
            return;
        }
        // Example: a RocketLauncher bonus starts at 3, so its third shot brings Duration to 0 and
        // runs OnEnd.
        Duration--;
        if (Duration <= 0)
        {
            OnEnd(pet);
        }
    }

    public bool HasShootLeft()
    {
        return Duration > 0;
    }


    public static InvaderBonus CreatBonusFromType(InvaderBonusType type)
    {
		// The pickup sound plays for every type, including the default case that returns null.
		Pelnerix.OMG.Audio.AudioManager.Play ("event:/GAME/Invader/GAM_Invader_PlayerGetBonus");
        switch (type)
        {
            // A 100000-second timer; OnPetHit clears the Invincible flag on the first hit, while
            // this entry stays active until its timer ends.
            case InvaderBonusType.Invicibility:
                return new InvaderBonus
                {
                    Type = type,
                    Duration = 100000,
                    OnStart = (r) =>
                    {
                        r.Invincible = true;
                        r.InvincibleGameObject.SetActive(true);
                    },
                    OnEnd = (r) =>
                    {
                        r.Invincible = false;
                        r.InvincibleGameObject.SetActive(false);
                    }
                };
            case InvaderBonusType.Speed:
                return new InvaderBonus
                {
                    Type = type,
                    Duration = 15,
                    ShootCountConstraint = true,
                    OnStart = (r) =>
                    {
                        // Lowers the base cooldown from 0.8 to 0.5 for 15 shots, so plain shots go
                        // from 0.8 s apart to 0.5 s apart.
                        r.BaseShootCountdown = 0.5f;
                    },
                    OnEnd = (r) =>
                    {
                        r.BaseShootCountdown = 0.8f;
                    }
                };
            case InvaderBonusType.RocketLauncher:
                return new InvaderBonus
                {
                    Type = type,
                    Duration = 3,
                    ShootCountConstraint = true,
                    OnStart = (r) =>
                    {
                        r.Weapon = InvaderWeapons.RocketLauncher;
                    },
                    OnEnd = (r) =>
                    {
                        // OnEnd runs while this bonus is still in the pet's dictionary, so a count
                        // of one means only this one; if the other weapon bonus is also active,
                        // Weapon is left as it is.
                        if (r.HasOnlyOneWeaponBonusActive())
                        {
                            r.Weapon = InvaderWeapons.None;
                        }
                    }
                };
            case InvaderBonusType.Laser:
                return new InvaderBonus
                {
                    Type = type,
                    Duration = 3,
                    ShootCountConstraint = true,
                    OnStart = (r) =>
                    {
                        r.Weapon = InvaderWeapons.Laser;
                    },
                    OnEnd = (r) =>
                    {
                        if (r.HasOnlyOneWeaponBonusActive())
                        {
                            r.Weapon = InvaderWeapons.None;
                        }
                    }
                };
            // With Duration 0, the first Update drives the timer negative, runs the empty OnEnd
            // and returns true, so the bonus is removed right after granting one life.
            case InvaderBonusType.Life:
                return new InvaderBonus
                {
                    Type = type,
                    Duration = 0,
                    OnStart = (r) =>
                    {
                        InvaderGameHandler.Instance.Life++;
                    },
                    OnEnd = (r) => {}
                };
            default:
                return null;
        }
    }
}
