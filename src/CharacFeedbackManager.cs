/*
 * Plays a particle feedback each time one of five pet stats rises. The stats are kindness, malice,
 * dirtiness tendency, weight tendency and beauty. The object registers with GameHandler as a
 * pet-data listener. Once handed the data controller, it subscribes one handler per stat. Each
 * handler with a positive delta asks PlayFeedbackParticle to start a coroutine. The coroutine
 * spawns the stat's prefab above the pet, and the effect's Play call gets the evolution gauge
 * position as its destination. The shared _count staggers bursts that arrive together. Until
 * tutorial 9 is done, each burst locks the game and then drives the three-step tutorial chain in
 * TutoEvo2 and TutoEvo3.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelnerix.OMG.Audio;
using UnityEngine;
using UnityEngine.UI;

public class CharacFeedbackManager : MonoBehaviour, PetDataListener
{
    //--------------------  Prefabs ---------------------
    public GameObject KindnessPrefab;
    public GameObject MalicePrefab;
    public GameObject DirtinessPrefab;
    public GameObject CaloriesPrefab;
    public GameObject BeautyPrefab;

	//--------------------  Evolution Gauge ---------------------
	public GameObject EvolutionGauge;
	public Image EvolutionFillBody;
	public Image EvolutionFillTop;
	public ParticleSystem EvolutionParticle;
    
    private int _count;

    public static CharacFeedbackManager Instance;
    
    /// <summary>
    /// The listener registration comes before the singleton check. Any later duplicate is destroyed
    /// and leaves Instance pointing at the first object.
    /// </summary>
    private void Awake ()
    {
        GameHandler.Instance.AddPetDataListener(this);

        if (Instance != null)
        {
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// Unsubscribes the same handler methods that PlugToData added. It uses whichever controller
    /// GameHandler holds at destroy time.
    /// </summary>
    private void OnDestroy()
    {
        PetDataController controller = GameHandler.Instance.PetDataController;
        controller.OnKindnessUpdate -= OnKindnessUpdate;
        controller.OnMaliceUpdate -= OnMaliceUpdate;
        controller.OnDirtinessTendencyUpdate -= OnDirtinessUpdate;
        controller.OnWeightTendencyUpdate -= OnWeightTendencyUpdate;
        controller.OnBeautyUpdate -= OnBeautyUpdate;
    }

    /// <summary>
    /// Subscribes the five handlers to the given controller, then leaves GameHandler's listener
    /// list so that it is not plugged a second time.
    /// </summary>
    public void PlugToData(PetDataController dataController)
    {
        dataController.OnKindnessUpdate += OnKindnessUpdate;
        dataController.OnMaliceUpdate += OnMaliceUpdate;
        dataController.OnDirtinessTendencyUpdate += OnDirtinessUpdate;
        dataController.OnWeightTendencyUpdate += OnWeightTendencyUpdate;
        dataController.OnBeautyUpdate += OnBeautyUpdate;

        GameHandler.Instance.RemovePetDataListener(this);
    }

    /// <summary>
    /// Stat drops and zero changes give no feedback. Each handler differs only in its prefab and
    /// the face index passed with the pet's type id to build the sprite.
    /// </summary>
    private void OnKindnessUpdate(PetDataController value ,float delta)
    {
        if ( delta <= 0 ) return;

        Sprite image = UiFriendUtils.PetIconFace(GameHandler.Instance.PetDataController.MenkoiTypeId, 6);
        PlayFeedbackParticle(KindnessPrefab , delta, image);
    }

    private void OnMaliceUpdate(PetDataController value ,float delta)
    {
        if ( delta <= 0 ) return;
        
        Sprite image = UiFriendUtils.PetIconFace(GameHandler.Instance.PetDataController.MenkoiTypeId, 3);
        PlayFeedbackParticle(MalicePrefab , delta, image);
    }

    private void OnDirtinessUpdate(PetDataController value ,float delta)
    {
        if ( delta <= 0 ) return;
        
        Sprite image = UiFriendUtils.PetIconFace(GameHandler.Instance.PetDataController.MenkoiTypeId, 4);
        PlayFeedbackParticle(DirtinessPrefab , delta, image);
    }

    private void OnWeightTendencyUpdate(PetDataController value ,float delta)
    {
        if ( delta <= 0 ) return;
        
        Sprite image = UiFriendUtils.PetIconFace(GameHandler.Instance.PetDataController.MenkoiTypeId, 5);
        PlayFeedbackParticle(CaloriesPrefab  , delta, image);
    }

    private void OnBeautyUpdate(PetDataController value ,float delta)
    {
        if ( delta <= 0 ) return;
        
        Sprite image = UiFriendUtils.PetIconFace(GameHandler.Instance.PetDataController.MenkoiTypeId, 2);
        PlayFeedbackParticle(BeautyPrefab , delta, image);
    }

    /// <summary>
    /// When inactive, nothing is queued and _count stays unchanged. _count rises before
    /// StartCoroutine, which runs the body up to its first yield at once.
    /// </summary>
    private void PlayFeedbackParticle(UnityEngine.Object prefab , float count, Sprite sprite)
    {
        if ( !_active ) return;

        _count++;
        StartCoroutine(PlayFeedbackParticleCoroutine(prefab, count, sprite));
    }

    IEnumerator PlayFeedbackParticleCoroutine(UnityEngine.Object prefab , float count, Sprite sprite)
    {
        if (!User.Instance.IsTutorialDone(9)) User.Instance.LockForTutorial();
        
        // The delay is one second per burst already running. For example, three gains in one frame
        // give _count 1, 2 and 3, so they start after 0, 1 and 2 seconds.
        yield return new WaitForSeconds((_count-1) * 1);
        
        Transform instanceTransform = Pet.Instance.transform.parent;
        Vector3 parentPos = Pet.Instance.PetAnimationHandler.FxParent.transform.position + new Vector3(0, 2, 0);
        Vector3 destPos = EvolutionGauge.transform.position;

        // The spawn takes x and y from two units above the pet's FX anchor and z from the gauge,
        // so the effect travels at the gauge's depth.
        GameObject go = (GameObject) Instantiate(prefab, new Vector3(parentPos.x, parentPos.y, destPos.z ) , Quaternion.identity , instanceTransform );
        EvolutionFeedbackFX system = go.GetComponent<EvolutionFeedbackFX>();
        // The delta is truncated, then clamped to 1..25. A gain of 0.6 becomes 1, and a gain of 40
        // becomes 25.
        system.Play(Mathf.Clamp((int)count,1,25) ,destPos , sprite);
        
        yield return new WaitForSeconds(1);
        
        AudioManager.Play("event:/GUI/GUI_Evolution");
        
        yield return new WaitForSeconds(2);
        
        if (!User.Instance.IsTutorialDone(9)) User.Instance.ShowTutorial(9, 41, TutoEvo2 );
        
        // _count only drops three seconds after the spawn, so bursts keep being staggered until
        // earlier ones finish.
        _count--;
    }

    /// <summary>
    /// The next tutorial step passes the pet's name and chains TutoEvo3 as its callback.
    /// </summary>
    public void TutoEvo2()
    {
        User.Instance.ShowTutorial(9, 42, TutoEvo3, GameHandler.Instance.PetDataController.Name);
    }

    public void TutoEvo3()
    {
        User.Instance.ShowTutorial(9, 43, () =>
        {
            User.Instance.UnlockTuto(9);
        });
    }
    
    private bool _active = true;

    /// <summary>
    /// Only gates new feedback and toggles the particle object. Coroutines already started still
    /// run to the end.
    /// </summary>
    public void SetActive(bool active)
    {
        _active = active;
        EvolutionParticle.gameObject.SetActive(active);
    }
}
