/// <summary>
/// The breeds, as the game service numbers them (Creation.Breed). The names are also the
/// translation keys of the breeds.
/// </summary>
public enum NetworkMenkoiType
{
    Tofu = 0,
    Chacha = 1,
    Boune = 2,
    Dragon = 3
}
