/*
 * Works out how to lay down the rack by merging it with sets on the table. bestCombination splits
 * each table set with divide, shuffles the list by seed, then repeatedly takes a slice from its
 * end and hands it to best_combination_with_table_sets. That method pools the slice with the rack,
 * enumerates arrangements through all_combinations and keeps the best by CombinationComparator.
 * The rack shrinks through a ref parameter as pieces are placed. itsRack must be set first, and
 * table.itsSets is reordered and cut down in place.
 */
using System.Collections.Generic;
using System.Linq;

public class Arti {
    private static int combinationExplorationBreadth = 3;
    private static int maxCombinationPieces = 50;

    public PieceSet itsRack;
    private int seed;

    public Arti(int seed = 0) {
        this.seed = seed;
    }

    public static void updateStrength() {
    }

    public List<PieceSet> bestCombination(Common table) {
        List<PieceSet> combination = new List<PieceSet>();
        PieceSet rack = itsRack;
        var sets = table.itsSets;
        {
            List<PieceSet> fs;
            // The bound is read on each pass, so pieces appended here are visited and divided in
            // turn; the first piece takes the original's slot.
            for (int i = 0; i < sets.Count; ++i) {
                fs = sets[i].divide();
                if (fs.Count > 1) {
                    sets[i] = fs[0];
                    for (int j = 1, n = fs.Count; j < n; ++j) {
                        sets.Add(fs[j]);
                    }
                }
            }
        }
        sets.Shuffle(seed);
        int itsRackSize = (int)rack.size;
        // Never below maxCombinationPieces; a 48-piece rack gives 54.
        int capacity = System.Math.Max(itsRackSize + 6, maxCombinationPieces);
        do {
            int j, n;
            j = 0;
            n = capacity - (int)rack.size;
            int setCount = sets.Count;
            uint weight = 0u;
            // Walks back from the end, summing sizes until the room left is reached. With room 40
            // and end sizes 20, 15, 10 the totals run 20, 35, 45, so j = 3 and the slice may
            // overshoot.
            for (; j < setCount && weight < n; ++j) { weight += sets[setCount - 1 - j].size; }
            // Save the result of best_combination_with_table_sets, or no-table-sets combination.
            combination.AddRange(best_combination_with_table_sets(sets, setCount - j, setCount, ref rack));

            // Check if itsRack is empty, Finish creating combination.
            if (rack.size == 0u) {
                // Once the rack is empty, the sets in front of the slice are kept as they stand.
                for (int k = 0; k < setCount - j; ++k) {
                    combination.Add(sets[k].specialized());
                }
                break;
            }
            // Drops the slice just tried, so the next pass takes the sets before it.
            if (j > 0) { sets.RemoveRange(setCount - j, j); }
            j = 0;
        } while (sets.Count > 0);
        // The leftover rack is always the last element, which Integ reads.
        combination.Add(rack);
        return combination;
    }

    /// <summary>
    /// For list[begin, end), returns the sets to lay and shrinks the rack on success. The index of
    /// the first candidate sharing nothing with the rack caps how many candidates the top level
    /// tries.
    /// </summary>
    private List<PieceSet> best_combination_with_table_sets(List<PieceSet> list, int begin, int end, ref PieceSet inoutRack) {
        PieceSet setJokersExcluded = PieceSet.piecesInSets(list, begin, end);
        PieceSet piecesAllInSets = setJokersExcluded + inoutRack; // Take all pieces from the table
        List<PieceSet> setsInBitset = PieceSet.setsIn(piecesAllInSets); // Factoring the pieces.
        setsInBitset.Sort(new PieceSetComparator(inoutRack));
        PieceSetPredicate eq = new PieceSetPredicate(inoutRack);
        int mustPiecesIndex = setsInBitset.FindIndex(eq.SharesNothingWithRack);
        if (mustPiecesIndex < 0) { mustPiecesIndex = setsInBitset.Count; }
        // setJokersExcluded goes in as the must-pieces, so every kept arrangement reuses all of
        // the slice's table pieces.
        List<List<PieceSet>> cs = all_combinations(setsInBitset, mustPiecesIndex, 0,
            ref piecesAllInSets, ref setJokersExcluded);
        CombinationComparator comparator = new CombinationComparator(inoutRack);
        List<PieceSet> result = Misc.max_element(cs, comparator);
        bool hasFreeJoker = false;
        foreach (PieceSet set in list) {
            if (set.containsFreeJoker) { hasFreeJoker = true; break; }
        }
        if (result != null) {
            // Element 0 is the leftover pool; the best arrangement counts only with a free joker
            // in list or a positive score.
            if (hasFreeJoker || comparator.CombinationScore(result) > 0u) {
                piecesAllInSets = result[0];
                result.RemoveAt(0);
            }
        }
        // Taken only when the rack holds the leftover and is larger, so at least one rack piece
        // was placed; otherwise the slice comes back unchanged and the rack is kept.
        if (inoutRack.contains(piecesAllInSets) && inoutRack.size > piecesAllInSets.size) {
            inoutRack = piecesAllInSets; // Returning by reference.
        }
        else {
            result = new List<PieceSet>();
            for (int i = begin; i < end; ++i) {
                result.Add(list[i].specialized());
            }
        }
        return result;
    }

    /// <summary>
    /// Depth-first: each level tries up to breadth candidates, removes each from the pool and the
    /// must-pieces, and recurses on candidates from that index on, so no choice is revisited in
    /// another order. A leaf is kept only when no must-piece remains; it starts as [leftover, set]
    /// and each level appends its set on the way back.
    /// </summary>
    private List<List<PieceSet>> all_combinations(List<PieceSet> sets, int breadth, int depth, ref PieceSet pieces, ref PieceSet mustPieces) {
        List<List<PieceSet>> results = new List<List<PieceSet>>();
        int n = sets.Count;
        if (breadth > combinationExplorationBreadth) {
            breadth = combinationExplorationBreadth;
        }
        for (int i = 0, j = 0; i < n && j < breadth; ++i, ++j) {
            PieceSet set = sets[i];
            PieceSet therest = PieceSet.RemoveSetFromBitset(pieces, set);
            PieceSet therestMust = PieceSet.RemoveSetFromBitset(mustPieces, set);
            List<PieceSet> newly_filtered = filterSetsForPieces(sets, i, therest);
            if (newly_filtered.Count == 0) {
                if (therestMust.size == 0u) {
                    List<PieceSet> result = new List<PieceSet>(2);
                    result.Add(therest);
                    result.Add(set);
                    results.Add(result);
                }
            }
            else {
                List<List<PieceSet>> rs = all_combinations(newly_filtered,
                    combinationExplorationBreadth, depth + 1, ref therest, ref therestMust);
                foreach (var r in rs) {
                    r.Add(set);
                }
                results.AddRange(rs);
            }
        }
        return results;
    }

    private List<PieceSet> filterSetsForPieces(List<PieceSet> sets, int begin, PieceSet pieces) {
        List<PieceSet> result = new List<PieceSet>(sets.Count);
        uint itsCount = pieces.jokerCount;
        for (int i = begin; i < sets.Count; ++i) {
            var s = sets[i];
            if (s.containedIn(pieces) && s.specializedJokerCount <= itsCount) {
                result.Add(s);
            }
        }
        return result;
    }

    public List<PieceSet> bestSets() {
        return bestCombination(new Common());
    }

    public override string ToString() {
        return itsRack.ToString(false);
    }
}
