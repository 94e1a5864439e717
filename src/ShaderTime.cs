/*
 * Each frame, sets one _Speed_N shader float per Speeds entry on every listed renderer, using one
 * reused property block.
 */
using UnityEngine;

public class ShaderTime : MonoBehaviour
{
	public Renderer[] Renderers;
	public Vector2[] Speeds;// (x = speed, y = big value)
	private MaterialPropertyBlock _prop;

	private void Awake()
	{
		_prop = new MaterialPropertyBlock();
	}
	// Update is called once per frame
	void Update ()
	{
		float time = Time.timeSinceLevelLoad;
		for(int id = 0; id < Renderers.Length; id++)
		{
			Renderer render = Renderers[id];
			render.GetPropertyBlock(_prop);
			for (int index = 0; index < Speeds.Length; index++)
			{
				Vector2 speed = Speeds[index];
				// The modulo wraps the value. With x = 2 and y = 10, seven seconds after the level
				// loads gives 14 % 10 = 4.
				_prop.SetFloat("_Speed_" + index ,(time * speed.x) % speed.y);
			}
			render.SetPropertyBlock(_prop);
		}

	}
}
