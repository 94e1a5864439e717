/*
 * The player-controlled pet, kept as a single static Instance. It is pinned to the ground's
 * height, moves sideways within the screen while a direction is set, fires whenever its shot timer
 * runs out, and holds active bonuses keyed by type. Bonuses change Weapon, BaseShootCountdown or
 * Invincible through their callbacks; timed ones are ticked in Update and shot-counted ones in
 * Shoot. Hits from enemy bullets, lasers and explosions arrive through OnPetHit, which either uses
 * up invincibility or reports the hit to InvaderGameHandler.
 */
using System.Collections;
using System.Collections.Generic;
using GAF.Core;
using UnityEngine;
using UnityEngine.UI;

public class InvaderPet : MonoBehaviour
{
    public static InvaderPet Instance;
    
    public GameObjectPooler BulletObjectPooler;
    public GameObject RocketPrefab;
    public GameObject LaserPrefab;
    public ParticleSystem shootFX;
     
    public GameObject InvincibleGameObject;
    public GAFMovieClip MovieClip;
    public PetAnimationHandler PetAnimationHandler;

    [HideInInspector] public bool Started;
    
    [Header("ShootFeedBack")]
    public List<GameObject> Lights;
    public Image FillImage;

    [Header("Resize")]
    public GameObject Ground;
    public SpriteRenderer Visual;

    /// <summary>
    /// Removals are queued in _bonusToClear and applied after the loop, because removing from a
    /// Dictionary inside its own foreach throws.
    /// </summary>
    private readonly Dictionary<InvaderBonusType, InvaderBonus> ActiveBonuses = new Dictionary<InvaderBonusType, InvaderBonus>();
    private readonly List<InvaderBonusType> _bonusToClear = new List<InvaderBonusType>();

    public float Speed = 15f;

    private bool _invincible;
    private bool _localInvincible;

    private float _shootTimer;
    private Vector3 _moveDirection;
    private Vector3 _screenSize;
    private ShakeCameraController shakeCameraController;

    public InvaderWeapons Weapon;

    public float BaseShootCountdown = 0.8f;

    public float ShootCountdown
    {
        // Heavier weapons fire more slowly: 2× for the laser and 1.5× for the rocket. For example,
        // a base of 0.8 gives 1.6 s with a laser, or 1.0 s with a laser and the Speed bonus's 0.5.
        get { return (Weapon == InvaderWeapons.Laser ? 2f : Weapon == InvaderWeapons.RocketLauncher ? 1.5f : 1f) * BaseShootCountdown; }
    }

    /// <summary>
    /// Reads true if either flag is set; the setter writes only _invincible.
    /// </summary>
    public bool Invincible { get => _invincible || _localInvincible;
        set => _invincible = value; }

 
    private void Awake()
    {
        
        // A second pet destroys itself, leaving the first as Instance.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        InvincibleGameObject.SetActive(false);

        Instance = this;
        shakeCameraController = shootFX.GetComponent<ShakeCameraController>();

    }

    private  void Start()
    {
        // The top-right screen corner in world space; its x is used as the ± limit in
        // IsOnScreenBorders.
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        PetAnimationHandler.Enabled = true;
        PetAnimationHandler.UpdateStaticAnim();
        PetAnimationHandler.ResetStaticAnim();
        PetAnimationHandler.gameObject.SetActive(false);
        ResetPosition();
        ResetShootTimer();
    }

    public void ResetPosition()
    {

        Vector3 newPosition = transform.position;
        newPosition.y = Ground.transform.position.y;
        transform.position = newPosition;
       
    }
    


    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    void Update()
    {
        // Runs before the Started check, so the pet stays on the ground line even before play
        // starts.
        ResetPosition();
        
        if (!Started)
        {
            return;
        }
        
        
        // Example: with a 0.8 s countdown and 0.2 s left, the bar is 75% full.
        FillImage.fillAmount = 1 - (_shootTimer / ShootCountdown);

        // Shoot is reached only while the timer is positive; it fires if this decrement has
        // brought the timer to zero or below, and then reloads it.
        if (_shootTimer > 0)
        {
            _shootTimer -= Time.deltaTime;
            Shoot();
        }

        foreach (var light in Lights)
        {
            // The lights are on only while the timer is at or below zero.
            light.SetActive((_shootTimer <= 0));
        }
        
        // Movement is blocked only toward the border already reached, so the pet can still move
        // back inward.
        if (!InvaderGameHandler.Instance.IsGameOver() && _moveDirection != Vector3.zero && !IsOnScreenBorders())
        { 
            transform.Translate(_moveDirection * Time.deltaTime * Speed);
        }

        foreach (var item in ActiveBonuses)
        {
            var bonus = item.Value;
            if (bonus.Update(this))
            {
                _bonusToClear.Add(bonus.Type);
            }
        }

        foreach (var k in _bonusToClear)
        {
            ActiveBonuses.Remove(k);
        }
        _bonusToClear.Clear();
    }

    public void ClearActiveBonuses()
    {
        foreach (var item in ActiveBonuses)
        {
            var bonus = item.Value;
            bonus.OnEnd(this);
        }
        
        ActiveBonuses.Clear();
    }

    /// <summary>
    /// Returns true when zero or one of Laser and RocketLauncher is active, and stops at the second
    /// match.
    /// </summary>
    public bool HasOnlyOneWeaponBonusActive()
    {
        bool noneFoundYet = true;
        
        foreach (var item in ActiveBonuses)
        {
            if (item.Key == InvaderBonusType.Laser || item.Key == InvaderBonusType.RocketLauncher)
            {
                if (!noneFoundYet) return false;
                noneFoundYet = false;
            }
        }

        return true;
    }

    private bool IsOnScreenBorders()
    {
        // Horizontal directions within 0.1 of zero never count as blocked.
        return (_moveDirection.x <= -0.1f && transform.position.x <= -_screenSize.x) ||
               (_moveDirection.x >= 0.1f && transform.position.x >= _screenSize.x);
    }

     void OnTriggerEnter2D(Collider2D other)
    {
        GameObject otherGameObject = other.gameObject;
        InvaderBullet bullet = otherGameObject.GetComponent<InvaderBullet>();
        if (bullet != null && bullet.Enemy)
        {
            OnPetHit();
            bullet.Burst();
        }
    }

    public void OnPetHit()
    {
		Pelnerix.OMG.Audio.AudioManager.Play ("event:/GAME/Invader/GAM_Invader_PlayerHit");
        // The hit sound plays before this check, so it is heard even after game over.
        if (InvaderGameHandler.Instance.IsGameOver())
        {
            return;
        }

        // Invincibility absorbs one hit and is then gone, while its bonus entry stays in
        // ActiveBonuses.
        if (Invincible)
        {
            Invincible = false;
            InvincibleGameObject.SetActive(false);
            return;
        }

        InvaderGameHandler.Instance.OnPetTouchedByBullet();

        // The flash and blink run only if the hit left lives remaining.
        if (InvaderGameHandler.Instance.Life > 0)
        {
            StartCoroutine(Hit());

        }
    }

    IEnumerator Hit()
    {
        InvaderGameHandler.Instance.Flash.SetActive(true);
        yield return new WaitForSeconds(0.01f);
        InvaderGameHandler.Instance.Flash.SetActive(false);
        // Freezes the game for 0.02 s; the realtime wait is needed because scaled waits do not
        // advance at timeScale 0.
        Time.timeScale = 0;
        yield return new WaitForSecondsRealtime(0.02f);
        Time.timeScale = 1;
        
        // Three red-and-white blinks of 0.05 s per colour, 0.3 s in all.
        for (int i = 0; i < 3; i++)
        {
            Visual.color = Color.red;
            yield return new WaitForSeconds(0.05f);
            Visual.color = Color.white;
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void Shoot()
    {
        if (!CommonMiniGameHandler.Instance.GameStarted || CommonMiniGameHandler.Instance.IsGameOver())
        {
            return;
        }
        if (_shootTimer > 0)
        {
            return;
        }

        // The timer is reloaded with the current Weapon's cooldown, before any bonus below can
        // change the weapon.
        ResetShootTimer();

        GameObject bullet = null;
        switch (Weapon)
        {
            case InvaderWeapons.None:
				Pelnerix.OMG.Audio.AudioManager.Play ("event:/GAME/Invader/GAM_Invader_PlayerShoot");
                // Plain shots reuse pooled bullets; rockets and lasers are instantiated.
                bullet = BulletObjectPooler.GetPooledObject();
                bullet.transform.up = Vector3.up;
                bullet.transform.localPosition = this.transform.position + new Vector3(0, 1, 0);
                bullet.SetActive(true);
                break;
            case InvaderWeapons.RocketLauncher:
				Pelnerix.OMG.Audio.AudioManager.Play ("event:/GAME/Invader/GAM_Invader_PlayerBigMissile");
                bullet = Instantiate(RocketPrefab);
                bullet.transform.up = Vector3.up;
                bullet.transform.localPosition = this.transform.position + new Vector3(0, 1, 0);
                break;
            case InvaderWeapons.Laser:
				Pelnerix.OMG.Audio.AudioManager.Play ("event:/GAME/Invader/GAM_Invader_PlayerSmallMissile");
                bullet = Instantiate(LaserPrefab);
                // The laser is offset by -1 on z as well as raised one unit.
                bullet.transform.localPosition = this.transform.position + new Vector3(0, 1, -1);
                break;
            default:
                break;
        }
        
        foreach (var item in ActiveBonuses)
        {
            var bonus = item.Value;
            if (bonus.ShootCountConstraint)
            {
                // Each shot-counted bonus loses one shot, and those with none left are queued and
                // removed after the loop.
                bonus.OnShoot(this);
                if (!bonus.HasShootLeft())
                {
                    _bonusToClear.Add(bonus.Type);
                }
            }
        }
        
        foreach (var k in _bonusToClear)
        {
            ActiveBonuses.Remove(k);
        }
        _bonusToClear.Clear();

        shootFX.Play();
        
        shakeCameraController.Shake();
    }

    public void ResetShootTimer()
    {
        _shootTimer = ShootCountdown;
    }

    public void AddActiveBonus(InvaderBonusType bonusType)
    {
        // Picking up a type that is already active reloads its timer instead of running OnStart
        // again.
        if (ActiveBonuses.ContainsKey(bonusType))
        {
            ActiveBonuses[bonusType].Reset();
        }
        else
        {
            InvaderBonus bonus = InvaderBonus.CreatBonusFromType(bonusType);
            bonus.Start(this);
            ActiveBonuses[bonusType] = bonus;
        }
    }

    public void Move(Vector3 direction)
    {
        _moveDirection = direction;
    }
    
}
