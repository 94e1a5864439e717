/*
 * Destroys its parent object, and with it this one, Duration seconds after Start whenever
 * DestroyAtAnimationEnd is set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class AnimatedImage : MonoBehaviour
{
	public Animator Animator;
	public bool DestroyAtAnimationEnd;
	public float Duration;

	private void Start()
	{
		if(DestroyAtAnimationEnd)
			Destroy(gameObject.transform.parent.gameObject, Duration);
	}

	private void Update ()
	{

	}
}
