using System.Text;

/// <summary>
/// Makes a random pet name from two or three syllables, capitalised (e.g. "Tofuki").
/// </summary>
public static class NameGenerator
{
    private static readonly string[] Syllables =
    {
        "to", "fu", "cha", "boo", "ki", "mo", "ri", "pa", "lu", "zo", "mi", "na", "ko", "bi", "ra", "pi"
    };

    public static string GenPetName()
    {
        int count = UnityEngine.Random.Range(2, 4);
        var name = new StringBuilder();
        for (int i = 0; i < count; i++)
        {
            name.Append(Syllables[UnityEngine.Random.Range(0, Syllables.Length)]);
        }
        name[0] = char.ToUpperInvariant(name[0]);
        return name.ToString();
    }
}
