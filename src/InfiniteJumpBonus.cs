/*
 * Applies a collected bonus to the pet and then destroys the bonus. A coin bonus adds 20 coins
 * with one effect each; parachute, shield, magnet and rocket set the pet's timer to 10, 10, 20 and
 * 3.
 */
using Pelnerix.OMG.Audio;
using UnityEngine;

public class InfiniteJumpBonus : MonoBehaviour
{
    public InfiniteJumpBonusType Type;
    public GameObject CoinCollectPrefab;

    public void OnCollect()
    {
        if (Type == InfiniteJumpBonusType.COIN)
        {
            for (int i = 0; i < 20; i++)
            {
                CommonMiniGameHandler.Instance.Coins++;
                Instantiate(CoinCollectPrefab, transform.position, Quaternion.identity);
            }
        }

        if (Type == InfiniteJumpBonusType.PARA)
        {
            InfiniteJumpPet.Instance.ParaChuteTime = 10;
        }

        if (Type == InfiniteJumpBonusType.SHIELD)
        {
            // The shield, magnet and rocket visuals spawn only when their timer is below zero;
            // collecting again while one is active just restarts the timer.
            if (InfiniteJumpPet.Instance.ShieldTime < 0)
            {
                InfiniteJumpPet.Instance.SpawnShield();
            }
            InfiniteJumpPet.Instance.ShieldTime = 10;
        }

        if (Type == InfiniteJumpBonusType.AIMANT)
        {
            AudioManager.Play("event:/GAME/Jumper/GAM_Jumper_BonusMagnet");
            if (InfiniteJumpPet.Instance.MagnetTime < 0)
            {
                InfiniteJumpPet.Instance.SpawnMagnet();
            }

            InfiniteJumpPet.Instance.MagnetTime = 20;
        }
        if (Type == InfiniteJumpBonusType.ROCKET)
        {
            AudioManager.Play("event:/GAME/Jumper/GAM_Jumper_BonusBoost");
            if (InfiniteJumpPet.Instance.RocketTime < 0)
            {
                InfiniteJumpPet.Instance.SpawnHyperLight();
            }

            InfiniteJumpPet.Instance.RocketTime = 3;
        }

        Destroy(gameObject);
    }
}
