/*
 * Every second from Awake, counts ended incubators; with none the badge gets alpha 0, otherwise
 * alpha 1 and that count.
 */
using System.Linq;
using UnityEngine.UI;

public class UIIncubatorRedCount : UiRedCount {
    protected override void Awake() {
        base.Awake();
        InvokeRepeating("UpdateFlappy", 0, 1);
    }

    void UpdateFlappy() {
        int count = IncubatorManager.Instance.Incubators().Count(IncubatorExtension.Ended);
        if(count <= 0) {
            Cg.alpha = 0.0f;
        }else {
            Cg.alpha = 1.0f;
            Count = count;
        }
    }
}
