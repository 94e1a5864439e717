/*
 * Caches animation prefabs loaded from Resources in four dictionaries, one per kind (pet, egg,
 * skin, poo), each keyed by its full Resources path so that each path is loaded once and then
 * reused. On a cache miss, each getter builds the path, loads the prefab and turns on
 * hasIndividualMaterial in the prefab's GAF clip settings before returning it. PreloadPet fills
 * the same pet cache from a coroutine. A static helper maps skin types to the instance names of
 * child clips.
 */
using System.Collections.Generic;
using GAF.Core;
using UnityEngine;

public class AnimationResourceLibrary
{
	public static AnimationResourceLibrary Instance = new AnimationResourceLibrary();

	public Dictionary<string, GameObject> EggAnimations = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> PetAnimations = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> SkinAnimations = new Dictionary<string, GameObject>();
	public Dictionary<string, GameObject> PooAnimations = new Dictionary<string, GameObject>();

	public GameObject GetPetAnimation(PetType petType, AgeType ageType, string evolutionAnimName)
	{
		string key = GetPath(petType, ageType, evolutionAnimName);

		if (!PetAnimations.ContainsKey(key))
		{
			LoadPet(key);
		}
		return PetAnimations[key];
	}

	/// <summary>
	/// Coroutine version of the pet load. It yields until the async request completes, then writes
	/// the entry whether or not the key is already cached, so it replaces any prefab stored under
	/// the same key.
	/// </summary>
	public System.Collections.IEnumerator PreloadPet(PetType petType, AgeType ageType, string evolutionAnimName)
	{
		string key = GetPath(petType, ageType, evolutionAnimName);
		ResourceRequest loader = Resources.LoadAsync<GameObject>(key);
		yield return loader;
		PetAnimations[key] = loader.asset as GameObject;
		PetAnimations[key].GetComponent<GAFMovieClip>().settings.hasIndividualMaterial = true;
	}

	string GetPath(PetType petType, AgeType ageType, string evolutionAnimName)
	{
		// For example, an AnimName of pig, an age whose name is Adult and an evolution name red
		// give flash/pets/pig/pig_adult_red. A null or empty evolution name drops the suffix.
		return "flash/pets/" + petType.AnimName + "/" + petType.AnimName + "_" + ageType.ToString().ToLower() + (string.IsNullOrEmpty(evolutionAnimName) ? string.Empty : "_" + evolutionAnimName);
	}

	void LoadPet(string key)
	{
		PetAnimations[key] = Resources.Load<GameObject>(key);
		PetAnimations[key].GetComponent<GAFMovieClip>().settings.hasIndividualMaterial = true;
	}

	public GameObject GetEggAnimation(PetType petType)
	{
		string key = "flash/eggs/" + petType.AnimName + "_egg";
		if (!EggAnimations.ContainsKey(key))
		{
			LoadEgg(key);
		}
		return EggAnimations[key];
	}

	void LoadEgg(string key)
	{
		EggAnimations[key] = Resources.Load<GameObject>(key);
		// Eggs, skins and poos read the baked clip component, while pets read GAFMovieClip, so
		// each prefab must carry the matching component.
		EggAnimations[key].GetComponent<GAFBakedMovieClip>().settings.hasIndividualMaterial = true;
	}

	public GameObject GetSkinAnimation(SkinType skinType, string skinName)
	{
		string key = "flash/skins/" + System.Enum.GetName(typeof(SkinType), skinType) + "/" + skinName;
		if (!SkinAnimations.ContainsKey(key))
		{
			SkinAnimations[key] = Resources.Load<GameObject>(key);
			SkinAnimations[key].GetComponent<GAFBakedMovieClip>().settings.hasIndividualMaterial = true;
		}
		return SkinAnimations[key];
	}

	public GameObject GetPooAnimation(string skinName)
	{
		string key = "flash/poos/" + skinName;
		if (!PooAnimations.ContainsKey(key))
		{
			PooAnimations[key] = Resources.Load<GameObject>(key);
			PooAnimations[key].GetComponent<GAFBakedMovieClip>().settings.hasIndividualMaterial = true;
		}
		return PooAnimations[key];
	}

	public static string GetClipInstanceNameBySkinType(SkinType skinType)
	{
		switch (skinType)
		{
			case SkinType.HEAD:
				return "chapo";
			case SkinType.FACE:
				return "masque";
			case SkinType.ACCESSORY:
				return "objet";
		}
		// Any other skin type has no child clip name and gets null.
		return null;
	}
}
