using UnityEngine;

/// <summary>
/// The pet collection screen; holds the transfer request that User.MustPayTransfer checks.
/// </summary>
public class CollectionRoot : MonoBehaviour
{
    public class TransferData
    {
        public int BreedId;
        public int EvolutionTypeId;
        public long GameId;
    }
}
