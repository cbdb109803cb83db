using System.Collections.Generic;

public class CombinationComparator : IComparer<List<PieceSet>> {
    private PieceSet itsRack;

    public CombinationComparator(PieceSet rack) { itsRack = rack; }

    public int Compare(List<PieceSet> c1, List<PieceSet> c2) {
        uint score1 = CombinationScore(c1);
        uint score2 = CombinationScore(c2);
        return score1.CompareTo(score2);
    }

    public uint CombinationScore(List<PieceSet> c) {
        // The score favours combinations that leave the rack with few pieces: each remaining piece
        // is worth 128, plus its score and any jokers.
        PieceSet rack = itsRack - c[0];
        uint jkr = rack.jokerCount;
        rack.removeNonSpecializedJokers();
        uint result = rack.score + (rack.size << 7) + jkr;
        if (c[0].size > 0u) {
            // Jokers still held are subtracted twice here, which turns their earlier +1 into -1
            // each; the score stops at zero rather than wrap round to the top.
            result -= System.Math.Min(result, 2u * jkr);
            for (int i = 1; i < c.Count; ++i) {
                // A set that contains a free joker sets the score to zero.
                if (c[i].containsFreeJoker) { result = 0u; break; }
            }
        }
        return result;
    }
}
