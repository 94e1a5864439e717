using System.Collections.Generic;

/// <summary>
/// Tells the visit scene which pets to show, in order, and how many creeps the visit awards.
/// </summary>
public class FriendVisitInfo
{
    public List<string> PetUids;
    public int Creeps;
}
