/*
 * Turns numeric breed, age and evolution values into sprite paths under textures/Pets and loads
 * them with Resources.Load. Each integer is converted to its enum, mapped to a folder and file
 * token by a switch, and formatted into a path. Any value a switch does not list throws
 * ArgumentOutOfRangeException.
 */
using System;
using UnityEngine;

public class BetterPetSpriteUtils
{
    /// <summary>
    /// Babies use one sprite per breed whatever their type, e.g. textures/Pets/tofu/tofu_bebe.
    /// Other ages load textures/Pets/{breed}/{age}/{breed}_{type}_{age}. All three names are
    /// resolved first, so an unlisted type throws even for a baby.
    /// </summary>
    public static Sprite EvolutionSprite(int iBreed, int iAge, int iType)
    {
        // Enum.ToObject accepts any integer, even one no member has. Such values reach the switch
        // defaults and throw there.
        NetworkMenkoiType breed = (NetworkMenkoiType) Enum.ToObject(typeof(NetworkMenkoiType), iBreed);
        AgeType age = (AgeType) Enum.ToObject(typeof(AgeType), iAge);
        EvolutionType type = (EvolutionType) Enum.ToObject(typeof(EvolutionType), iType);
        string breedName = BreedName(breed);
        string ageName = AgeName(age);
        string typeName = TypeName(type);
        string babyPath = string.Format("textures/Pets/{0}/{0}_bebe", breedName);
        string path = string.Format("textures/Pets/{0}/{1}/{0}_{2}_{1}", breedName, ageName, typeName);

        return age == AgeType.BABY ? Resources.Load<Sprite>(babyPath) : Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// The isometric sprite depends only on breed and type:
    /// textures/Pets/Iso/{breed}/{breed}_{type}.
    /// </summary>
    public static Sprite EvolutionIsoSprite(int iBreed, int iType)
    {
        NetworkMenkoiType breed = (NetworkMenkoiType) Enum.ToObject(typeof(NetworkMenkoiType), iBreed);
        EvolutionType type = (EvolutionType) Enum.ToObject(typeof(EvolutionType), iType);
        string breedName = BreedName(breed);
        string typeName = TypeName(type);
        string path = string.Format("textures/Pets/Iso/{0}/{0}_{1}", breedName, typeName);
        return Resources.Load<Sprite>(path);
    }

    /// <summary>
    /// One sprite per breed, loaded from textures/Pets/Iso/{breed}/{breed}_montilier.
    /// </summary>
    public static Sprite EvolutionHarnessSprite(int iBreed)
    {
        NetworkMenkoiType breed = (NetworkMenkoiType) Enum.ToObject(typeof(NetworkMenkoiType), iBreed);
        string breedName = BreedName(breed);
        string path = string.Format("textures/Pets/Iso/{0}/{0}_montilier", breedName);
        return Resources.Load<Sprite>(path);
    }

    private static string BreedName(NetworkMenkoiType breed)
    {
        switch (breed)
        {
            case NetworkMenkoiType.Tofu:
                return "tofu";
            case NetworkMenkoiType.Chacha:
                return "chacha";
            case NetworkMenkoiType.Boune:
                return "boune";
            case NetworkMenkoiType.Dragon:
                return "dragon";
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// MATURE and GARDEN share the mature folder.
    /// </summary>
    private static string AgeName(AgeType age)
    {
        switch (age)
        {
            case AgeType.BABY:
                return "bebe";
            case AgeType.CHILD:
                return "enfant";
            case AgeType.ADULT:
                return "adulte";
            case AgeType.MATURE:
                return "mature";
            case AgeType.GARDEN:
                return "mature";
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// None and Normal both map to mesure, so they load the same sprite.
    /// </summary>
    private static string TypeName(EvolutionType type)
    {
        switch (type)
        {
            case EvolutionType.None:
                return "mesure";
            case EvolutionType.Normal:
                return "mesure";
            case EvolutionType.Gorgeous:
                return "charmant";
            case EvolutionType.Evil:
                return "brakmarien";
            case EvolutionType.Dirty:
                return "poisseux";
            case EvolutionType.Fat:
                return "ventru";
            case EvolutionType.Reflection:
                return "bontarien";
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
