/*
 * A dialog that loads the beauty contest scene from its go button and closes itself on back input.
 * While enabled it turns pet gestures off, and for as long as it exists it holds one tutorial
 * display lock.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeautyContestBestDialog : MonoBehaviour
{
    public BeautyContestPetView BeautyContestPetView;
    public Button GoButton;
    void Awake()
    {
        GoButton.onClick.AddListener(GoToBeautyContest);
        // input
        var g = GlobalInputManager.Instance;
        if (g != null)
            g.OnBack(() => Destroy(gameObject));
    }

    void OnEnable()
    {
        var pg = PetGestures.Instance;
        if (pg != null)
        {
            pg.Activate(false);
        }
    }

    void OnDisable()
    {
        var pg = PetGestures.Instance;
        if (pg != null)
        {
            pg.Activate(true);
        }
    }

    void Start()
    {
        // The lock taken here is released in OnDestroy, so the count stays balanced only while
        // every started dialog is later destroyed.
        Tutos.DisplayTutoLocks += 1;
        GlobalInputManager.Instance.OnBack(() => Destroy(gameObject));
    }

    void OnDestroy()
    {
        Tutos.DisplayTutoLocks -= 1;
    }


    void Update()
    {
    }

    public void GoToBeautyContest()
    {
        SceneHandler.LoadBeautyContest();
    }
   

}
