/// <summary>
/// Compares PieceSets by the lowest number:
/// 
/// 1. set1 > set2, iff number(set1) > number(set2)
/// 
/// 2. every joker is first on the comparison list
/// 
/// This way we will first process all sets which start from the lowest number
/// </summary>

using System.Collections;
using System.Collections.Generic;

public class PieceSetLowNumberComparator : IComparer<PieceSet>
{
    public PieceSetLowNumberComparator()
    {
    }

    /// <summary>
    /// Sets without numbered tiles have lowest number 0 and so come first.
    /// </summary>
    public int Compare(PieceSet x, PieceSet y)
    {
        uint number1 = x.lowestNumber;
        uint number2 = y.lowestNumber;
        return number1.CompareTo(number2);
    }
}
