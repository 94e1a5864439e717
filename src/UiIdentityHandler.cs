/// <summary>
/// Texts of the pet identities (evolution tendencies).
/// </summary>
public static class UiIdentityHandler
{
    /// <summary>
    /// The translated name of the evolution, from the same IDENTITY_ keys as the incubator.
    /// </summary>
    public static string GetEvolutionText(EvolutionType evolutionType)
    {
        return TranslationBase.Instance.GetTranslationFor(GetEvolutionKey(evolutionType));
    }

    private static string GetEvolutionKey(EvolutionType evolutionType)
    {
        switch (evolutionType)
        {
            case EvolutionType.Normal: return "IDENTITY_NEUTRAL";
            case EvolutionType.Gorgeous: return "IDENTITY_CHARMING";
            case EvolutionType.Evil: return "IDENTITY_BRAK";
            case EvolutionType.Dirty: return "IDENTITY_DIRTY";
            case EvolutionType.Fat: return "IDENTITY_FAT";
            case EvolutionType.Reflection: return "IDENTITY_BONTA";
            default: return "IDENTITY_NONE";
        }
    }
}
