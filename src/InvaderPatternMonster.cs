/*
 * Builds the monster grid for a level as rows of six integer codes. Versus mode ignores the level
 * and returns ten rows: the same five-row block twice. Levels 1 to 10 have their own five-row
 * layouts, and every other level falls back to the default layout. New lists are built on each
 * call, so callers may change the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class InvaderPatternMonster
{
    /// <summary>
    /// Reads InvaderGameHandler.Instance, so the game handler must exist before this is called.
    /// </summary>
    public static List<List<int>> GetPattern(int level)
    {
        var lstOut = new List<List<int>>();
        
        if (InvaderGameHandler.Instance.VersusMode)
        {
            // The versus rows repeat one value across the row, except the -1 entries in the fourth
            // row.
            lstOut.Add(new List<int> { 4, 4, 4, 4, 4, 4});
            lstOut.Add(new List<int> { 3, 3, 3, 3, 3, 3});
            lstOut.Add(new List<int> { 2, 2, 2, 2, 2, 2});
            lstOut.Add(new List<int> { 1, -1, 1, 1, -1, 1});
            lstOut.Add(new List<int> { 0, 0, 0, 0, 0, 0});
            
            lstOut.Add(new List<int> { 4, 4, 4, 4, 4, 4});
            lstOut.Add(new List<int> { 3, 3, 3, 3, 3, 3});
            lstOut.Add(new List<int> { 2, 2, 2, 2, 2, 2});
            lstOut.Add(new List<int> { 1, -1, 1, 1, -1, 1});
            lstOut.Add(new List<int> { 0, 0, 0, 0, 0, 0});
            return lstOut;
        }
        
        // The order of the cases has no effect; levels 9 and 10 come first but match only their
        // own number.
        switch (level)
        {
            case 9:
                // Most level rows read the same from both ends, such as 2,5,5,5,5,2.
                lstOut.Add(new List<int> { 2, 5, 5, 5, 5, 2});
                lstOut.Add(new List<int> { 0, 3, 5, 5, 3, 0});
                lstOut.Add(new List<int> { 2,2,1,1, 2, 2});
                lstOut.Add(new List<int> { 3, 1, 4, 4, 1, 3});
                lstOut.Add(new List<int> { -1, 4, 2, 2, 4, -1});
                
                break;
            case 10:
                lstOut.Add(new List<int> { 0, 5, 5, 5, 5, 0});
                lstOut.Add(new List<int> { 0, 2, 2, 2, 2, 0});
                lstOut.Add(new List<int> { 0,0,0,0, 0, 0});
                lstOut.Add(new List<int> { 1, 3, 0, 0, 3, 1});
                lstOut.Add(new List<int> { 4, -1, 3, 3, -1, 4});
                
                break;
            case 8:
                lstOut.Add(new List<int> { 2, 5, 2, 2, 5, 2});
                lstOut.Add(new List<int> { 0, 3, 5, 5, 3, 0});
                lstOut.Add(new List<int> { 2,2,3,3, 2, 2});
                lstOut.Add(new List<int> { 0, 1, 0, 0, 1, 0});
                lstOut.Add(new List<int> { 0, 4, 2, 2, 4, 0});
                
                break;
            case 7:
                lstOut.Add(new List<int> { 3, 3, 1, 1, 3, 3});
                lstOut.Add(new List<int> { 2, 2, 2, 2, 2, 2});
                lstOut.Add(new List<int> {0,0,1,1, 0, 0});
                lstOut.Add(new List<int> { 0, 1, 0, 0, 1, 0});
                lstOut.Add(new List<int> { 0, 2, 3, 3, 2, 0});
                break;
            case 6:
                lstOut.Add(new List<int> { 3, 2, 3, 3, 2, 3});
                lstOut.Add(new List<int> { 3, 3, 1, 1, 3, 3});
                lstOut.Add(new List<int> {1,2,-1,-1, 2, 1});
                lstOut.Add(new List<int> { 0, 0, 1, 1, 0, 0});
                lstOut.Add(new List<int> { 0, 0, 0, 0, 0, 0});
                break;
            case 5:
                lstOut.Add(new List<int> { 3, 3, 0, 0, 3, 3});
                lstOut.Add(new List<int> {0,0,2,2, 0, 0});
                lstOut.Add(new List<int> { 0, 0, 1, 1, 0, 0});
                lstOut.Add(new List<int> { 0, 2, 0,0, 2, 0});
                lstOut.Add(new List<int> { 1, 0, 0, 0, 0, 1});
                break;
            case 4:
                // One of the rows that is not mirrored: it ends in 1 where it starts with 2.
                lstOut.Add(new List<int> { 2, 2, 2, 2, 2, 1});
                lstOut.Add(new List<int> { 0, 3, 0, 0, 3, 0});
                lstOut.Add(new List<int> { 0,0,1,1, 0, 0});
                lstOut.Add(new List<int> { 0, 0, 0, 0, 0, 0});
                lstOut.Add(new List<int> { 1, 0, 0, 0, 0, 0});
                break;
            case 3:
                // Every row of level 3 is asymmetric, unlike most higher levels.
                lstOut.Add(new List<int> { 0, 2, 2, 2, 2, 1});
                lstOut.Add(new List<int> { 0, 0, 0, 0, 1, 0});
                lstOut.Add(new List<int> { 0,0,1,0, 0, 0});
                lstOut.Add(new List<int> { 0, 1, 0, 0, 0, 0});
                lstOut.Add(new List<int> { 1, 0, 0, 0, 0, 0});
                break;
            case 2:
                lstOut.Add(new List<int> { 0, 3, 2, 2, 3, 1});
                lstOut.Add(new List<int> { 0, 0, 0, 0, 1, 0});
                lstOut.Add(new List<int> { 0,0,1,1, 0, 0});
                lstOut.Add(new List<int> { 0, 1, 0, 0, 0, 0});
                lstOut.Add(new List<int> { 1, 0, -1, -1, 0, 0});
                break;
            case 1:
                // Level 1 uses -1 in eight cells, more than any other numbered level.
                lstOut.Add(new List<int> { -1, 0, 0, 0, 0, -1});
                lstOut.Add(new List<int> { 0, 0, -1, -1, 0, 0});
                lstOut.Add(new List<int> { 0, 0, 1, 1, 0, 0});
                lstOut.Add(new List<int> { 1, 0, 0, 0, 0, 1});
                lstOut.Add(new List<int> { -1, 0, -1, -1, 0, -1});
                break;
            default:
                // Level 0, negative levels and anything above 10 all reach this layout.
                lstOut.Add(new List<int> { -1, -1, 0, 0, -1, -1});
                lstOut.Add(new List<int> { -1, 0, 0, 0, 1, -1});
                lstOut.Add(new List<int> { 0,0,1,1, 0, 0});
                lstOut.Add(new List<int> { -1, 1, 0, 0, 0, -1});
                // This row holds -10, a value that appears nowhere else in these tables; it is
                // returned as written.
                lstOut.Add(new List<int> { -1, -10, 0, 0, -1, -1});
                break;
        }

        
        // Outside versus mode the result has exactly five rows of six.
        return lstOut;
    }
}
