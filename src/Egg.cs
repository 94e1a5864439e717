/*
 * Runs an egg that breaks after four completed touch animations. Each touch restarts a shake, and
 * while an animation plays, further touches only shake. When life reaches zero it plays the break
 * sequence. After 0.3 s it spawns an explosion, shows the pet and fades in its in-game UI, then
 * destroys the egg once the particles die.
 */
using System.Collections;
using DG.Tweening;
using GAF.Core;
using GAFInternal.Core;
using UnityEngine;

public class Egg : MonoBehaviour {
    const int _baseLife = 4;
    int _life;
    GAFBakedMovieClip _gafBakedMovieClip;
    bool _touched;
    public GameObject EggExplosionParticlePrefab;

    ParticleSystem _ps;
    Tweener _shakeTween;

    private void Start() {
        GameObject eggGo =
            Instantiate(AnimationResourceLibrary.Instance.GetEggAnimation(GameHandler.Instance.PetDataController.PetType));
        Transform eggGoTransform = eggGo.transform;
        eggGoTransform.SetParent(transform);
        eggGoTransform.localPosition = Vector3.zero;
        // The animation is scaled to 0.01 on x and y under the egg.
        eggGoTransform.localScale = new Vector3(0.01f, 0.01f, 1f);
        _life = _baseLife;
        _gafBakedMovieClip = eggGo.GetComponent<GAFBakedMovieClip>();
        _gafBakedMovieClip.setSequence("Statique_Oeuf", true);


        // Built once, kept alive and paused so OnTouch can restart it. OnDestroy kills it.
        _shakeTween = transform.DOShakeScale(1f, 0.1f).SetAutoKill(false).Pause();
    }

    private void OnDestroy() {
        _shakeTween.Kill();
    }

    public void OnTouch() {
        _shakeTween.Restart();
        if (_touched)
            return;
        _touched = true;

        _gafBakedMovieClip.settings.wrapMode = GAFWrapMode.Once;
        int index = _baseLife - _life + 1;
        // The first touch plays Touche_Oeuf, and later touches add a two-digit suffix. At life 3
        // the index is 4 - 3 + 1 = 2, giving Touche_Oeuf02; at life 1 it gives Touche_Oeuf04.
        string touchEggSequence = "Touche_Oeuf" + (_life < _baseLife ? "0" + index : string.Empty);
        Debug.Log("sequence = " + touchEggSequence);
        _gafBakedMovieClip.setSequence(touchEggSequence, true);
        // Subscribed only on the first touch, so the handler is attached once; it is removed when
        // the egg breaks.
        if (_life == _baseLife)
            _gafBakedMovieClip.on_stop_play += OnTouchAnimationEnd;
    }

    /// <summary>
    /// Each finished touch animation costs one life and lets the next touch start an animation.
    /// </summary>
    private void OnTouchAnimationEnd(IGAFMovieClip obj) {
        _touched = false;
        _life--;
        if (_life > 0) {
            return;
        }

        _gafBakedMovieClip.on_stop_play -= OnTouchAnimationEnd;
        _gafBakedMovieClip.setSequence("Breack_Oeuf", true);
        StartCoroutine(OnEnd());
    }

    IEnumerator OnEnd() {
        yield return new WaitForSeconds(0.3f);
        GameObject go = Instantiate(EggExplosionParticlePrefab);
        go.transform.SetParent(transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, 0.5f, 0);
        _ps = go.GetComponent<ParticleSystem>();
        Pet.Instance.gameObject.SetActive(true);

        CanvasGroup canvas = Pet.Instance.InGameUiController.GetComponent<CanvasGroup>();
        canvas.DOFade(1, 1f).OnComplete(() => { canvas.interactable = true; });
        Pet.Instance.PetAnimationHandler.PlayAnimOneShot(AnimationSequences.WinSequence);
    }

    public void Update() {
        // _ps is set only after the break, so the egg stays until its explosion has finished.
        if (_ps) {
            if (!_ps.IsAlive()) {
                Destroy(gameObject);
            }
        }
    }
}
