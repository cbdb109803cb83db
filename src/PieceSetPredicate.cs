/// <summary>
/// Use with list.RemoveAll to clean a list of all sets which share no value with the rack
/// </summary>
public class PieceSetPredicate
{
    private PieceSet itsRack;

    public PieceSetPredicate(PieceSet rack)
    {
        itsRack = rack;
    }

    /// <summary>
    /// True for sets sharing no tiles or usable jokers with the rack, for removal.
    /// </summary>
    public bool SharesNothingWithRack(PieceSet b)
    {
        return b.value(itsRack) == 0;
    }
}
