/// <summary>
/// Bit masks for Unity layers, where 1 &lt;&lt; 8 selects layer 8, plus a sorting-layer name and
/// small game limits.
/// </summary>
public class PetConstants
{
    public const int UILayerMask = 1 << 5;
    public const int PetLayerMask = 1 << 8;
    public const int PooLayerMask = 1 << 9;
    public const int BackgroundLayerMask = 1 << 10;
    public const int BottomDecorationLayerMask = 1 << 12;
    public const int TopDecorationLayerMask = 1 << 13;
    public const string UIOrderingLayerName = "FrontUI";

    public const int VersusMiniGameLevel = 4;

    public const int GardenMaxSlots = 5;
}
