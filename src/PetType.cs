/// <summary>
/// A breed (NetworkMenkoiType's id) and the name its animations and textures are filed under.
/// </summary>
public class PetType
{
    public static readonly PetType[] All =
    {
        new PetType(0, "tofu"),
        new PetType(1, "chacha"),
        new PetType(2, "boune"),
        new PetType(3, "dragon")
    };

    public readonly int Id;
    public readonly string AnimName;

    private PetType(int id, string animName)
    {
        Id = id;
        AnimName = animName;
    }

    /// <summary>
    /// An unknown breed gives the first one.
    /// </summary>
    public static PetType Get(int menkoiTypeId)
    {
        if (menkoiTypeId < 0 || menkoiTypeId >= All.Length)
        {
            return All[0];
        }
        return All[menkoiTypeId];
    }

    public override string ToString()
    {
        return AnimName;
    }
}
