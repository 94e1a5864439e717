/*
 * Static lookups that turn integer breed and evolution codes into face sprites, pet icons and
 * colors. The sprites come from GameHandler.Instance.
 */
using System;
using UnityEngine;

public class UiFriendUtils
{
	/// <summary>
	/// Colors are given as 8-bit RGBA through Color32 and converted implicitly to Color.
	/// </summary>
	public static readonly Color ColorNone = new Color32(0xD8, 0xCA, 0x7C, 0xFF);
	public static readonly Color ColorModerate = new Color32(0xCC, 0xCC, 0xCC, 0xFF);
	public static readonly Color ColorFat = new Color32(0xE6, 0xB1, 0x00, 0xFF);
	public static readonly Color ColorDirty = new Color32(0x94, 0xA7, 0x07, 0xFF);
	public static readonly Color ColorBeauty = new Color32(0xC2, 0x92, 0xDA, 0xFF);
	public static readonly Color ColorBonta = new Color32(0x9D, 0xC6, 0xB6, 0xFF);
	public static readonly Color ColorBrakmar = new Color32(0xFF, 0x00, 0x33, 0xFF);
	public static readonly Color NoPetColor = new Color32(0xFF, 0x50, 0x50, 0xFF);

	public static Sprite BreedFace(int breed)
	{
		// Enum.ToObject accepts any int, even one with no named member, so unknown breeds fall to
		// the default and get the Tofu face.
		switch ((NetworkMenkoiType)Enum.ToObject(typeof (NetworkMenkoiType), breed))
		{
			case NetworkMenkoiType.Tofu:
				return GameHandler.Instance.FaceTofuPrefab;
			case NetworkMenkoiType.Chacha:
				return GameHandler.Instance.FaceChachaPrefab;
			case NetworkMenkoiType.Boune:
				return GameHandler.Instance.FaceBoonPrefab;
			default:
				return GameHandler.Instance.FaceTofuPrefab;
		}
	}

	/// <summary>
	/// The array is filled once, when the class is first used, so GameHandler.Instance must already
	/// exist then. The sprite references are copied at that moment. Rows are breeds 0 to 3 and
	/// columns are the seven evolution forms named above.
	/// </summary>
	private static readonly Sprite[,] PetIconFaces =
	{
		//			Baby												Normal												Charming			Brakmar											Dirty											Gros					Bonta
		{ GameHandler.Instance.IconTofuBaby, GameHandler.Instance.IconTofuNormal, GameHandler.Instance.IconTofuCharming, GameHandler.Instance.IconTofuBrakmar, GameHandler.Instance.IconTofuDirty, GameHandler.Instance.IconTofuFat, GameHandler.Instance.IconTofuBonta },
		{ GameHandler.Instance.IconCatBaby, GameHandler.Instance.IconCatNormal, GameHandler.Instance.IconCatCharming, GameHandler.Instance.IconCatBrakmar, GameHandler.Instance.IconCatDirty, GameHandler.Instance.IconCatFat, GameHandler.Instance.IconCatBonta },
		{ GameHandler.Instance.IconBoonBaby, GameHandler.Instance.IconBoonNormal, GameHandler.Instance.IconBoonCharming, GameHandler.Instance.IconBoonBrakmar, GameHandler.Instance.IconBoonDirty, GameHandler.Instance.IconBoonFat, GameHandler.Instance.IconBoonBonta },
		{ GameHandler.Instance.IconDragonBaby, GameHandler.Instance.IconDragonNormal, GameHandler.Instance.IconDragonCharming, GameHandler.Instance.IconDragonBrakmar, GameHandler.Instance.IconDragonDirty, GameHandler.Instance.IconDragonFat, GameHandler.Instance.IconDragonBonta }
	};

	/// <summary>
	/// There is no range check, so a breed outside 0 to 3 or a type outside 0 to 6 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public static Sprite PetIconFace(int breed, int type)
	{
		return PetIconFaces[breed, type];
	}

	public static Color EvolutionColor(int type)
	{
		// Every named EvolutionType has a color, and any other int throws
		// ArgumentOutOfRangeException instead of falling back to a default.
		switch ((EvolutionType) Enum.ToObject(typeof (EvolutionType), type))
		{

			case EvolutionType.None:
				return ColorNone;
			case EvolutionType.Normal:
				return ColorModerate;
			case EvolutionType.Gorgeous:
				return ColorBeauty;
			case EvolutionType.Evil:
				return ColorBrakmar;
			case EvolutionType.Dirty:
				return ColorDirty;
			case EvolutionType.Fat:
				return ColorFat;
			case EvolutionType.Reflection:
				return ColorBonta;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
}
