/*
 * Data asset for one mini-game: id, scene name, logo and disabled flag.
 */
using System;
using UnityEngine;

public class MiniGame: ScriptableObject
{
	[JsonData]
	public Int32 Id;

	[JsonData]
	public string SceneName;

	public Sprite Logo;
	public bool Disabled = false;
}
