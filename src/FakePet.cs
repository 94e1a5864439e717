/*
 * Keeps a single instance that turns on its pet animation handler and resets the static animation
 * at scene start.
 */
using UnityEngine;

public class FakePet : MonoBehaviour
{
	[HideInInspector]
	public static FakePet Instance;

	public PetAnimationHandler PetAnimationHandler;

	void Awake()
	{
		if(Instance != null)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
	}

	void Start()
	{
		PetAnimationHandler.Enabled = true;
		PetAnimationHandler.UpdateStaticAnim();
		PetAnimationHandler.ResetStaticAnim();
	}

	void Update()
	{
	}
}
