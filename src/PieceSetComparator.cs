using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Compares PieceSets by:
/// 
/// 1. set1 > set2, iff value(set1) > value(set2)
/// 
/// 2. Specialized jokers are preferred than unspecialized
/// 
/// 3  Higher scores are preferred
/// </summary>
public class PieceSetComparator : IComparer<PieceSet>
{
    private PieceSet itsRack;

    public PieceSetComparator(PieceSet rack)
    {
        itsRack = rack;
    }

    public int Compare(PieceSet x, PieceSet y)
    {
        // Arguments reversed so higher value sorts first.
        int result = y.value(itsRack).CompareTo(x.value(itsRack));
        if (result == 0)
        {
            bool xCoveredByRack = itsRack.nonSpecializedContainsSpecialized(x);
            // Sets coverable by the rack's plain tiles and jokers sort before those that are not.
            result = itsRack.nonSpecializedContainsSpecialized(y).CompareTo(xCoveredByRack);
        }
        if (result == 0)
            result = y.score.CompareTo(x.score);
        return result;
    }
}
