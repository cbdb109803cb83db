/*
 * A compact set of game tiles stored in two 64-bit words, with first copies of each tile in s1.
 * The second word holds either a second copy of a tile, as in a rack, or a tile whose place is
 * filled by a joker, as in a laid set. Tiles form four 13-bit colour blocks, where the position in
 * a block gives the number, plus one joker bit. Set algebra, scoring, specialising jokers,
 * splitting and parsing are done with bit operations. The static constructor builds lookup lists
 * of every legal run and group with zero, one or two jokers; setsIn and possibleSets read from
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public struct PieceSet
{
    /// <summary>
    /// The joker bit; it is cleared before scoring, counting numbers or crushing colours.
    /// </summary>
    const ulong JOKER_MASK = 0x0010000000000000;
    /// <summary>
    /// First copy of each tile, and the first joker.
    /// </summary>
    private ulong s1;
    /// <summary>
    /// Second copy of each tile (rack use) or joker-filled slots (set use), and the second joker.
    /// </summary>
    private ulong s2;


    /// <summary>
    /// Index 0, 1 and 2 hold the legal sets using that many jokers.
    /// </summary>
    private static List<PieceSet>[] theirPossibleSets;

    public const uint minSetSize = 3;

    public PieceSet(PieceSet other)
    {
        s1 = other.s1;
        s2 = other.s2;
    }
    public PieceSet(ICollection<Piece> container)
    {
        s1 = s2 = 0;
        addPieces(container);
    }
    private PieceSet(ulong bits1, ulong bits2)
    {
        s1 = bits1;
        s2 = bits2;
    }

    /// <summary>
    /// Runs of one colour from minSetSize to minSetSize + 2 tiles come first, then groups of one
    /// number across colours, each with its joker variants.
    /// </summary>
    static PieceSet()
    {
        List<PieceSet> allSets = new List<PieceSet>(185);
        List<PieceSet> allWithOneJoker = new List<PieceSet>(494);
        List<PieceSet> allWithTwoJokers = new List<PieceSet>(494);

        const uint largeSetSize = minSetSize + 2;

        for (uint color = 1; color <= Piece.maxColor; ++color)
        {
            for (uint minNumber = 1; minNumber <= Piece.maxNumber - minSetSize + 1; ++minNumber)
            {
                PieceSet smallSet = new PieceSet();
                uint number = minNumber;
                // Adds the first minSetSize - 1 tiles; the loop below then adds one more tile per
                // pass, so runs of 3, 4 and 5 tiles are recorded in turn.
                while (number < minNumber + minSetSize - 1)
                    smallSet.addPiece(new Piece(number++, color));

                uint setEnd = System.Math.Min(Piece.maxNumber, minNumber + largeSetSize - 1);
                for (; number <= setEnd; ++number)
                {
                    smallSet.addPiece(new Piece(number, color));

                    // PieceSet is a struct, so List.Add stores a copy, and later changes to
                    // smallSet or oneJokerSet do not affect stored entries.
                    allSets.Add(smallSet);

                    // A joker may replace any tile above the run's lowest. The lowest tile is also
                    // allowed when the run ends at Piece.maxNumber, for example 11-12-13 if that
                    // is the maximum.
                    for (uint replace = (number == Piece.maxNumber ? minNumber : minNumber + 1); replace <= number; ++replace)
                    {
                        PieceSet oneJokerSet = smallSet;
                        oneJokerSet.replaceWithJoker(new Piece(replace, color));
                        allWithOneJoker.Add(oneJokerSet);

                        for (uint replace2 = replace + 1; replace2 <= number; ++replace2)
                        {
                            PieceSet twoJokerSet = oneJokerSet;
                            twoJokerSet.replaceWithJoker(new Piece(replace2, color));
                            allWithTwoJokers.Add(twoJokerSet);
                        }
                    }
                }
            }
        }

        // For each number: the full colour group, each one-joker version of it, and each group
        // with one colour left out.
        for (uint number = 1; number <= Piece.maxNumber; ++number)
        {
            PieceSet bigSet = new PieceSet();
            for (uint color = 1; color <= Piece.maxColor; ++color)
                bigSet.addPiece(new Piece(number, color));
            allSets.Add(bigSet);

            for (uint color = 1; color <= Piece.maxColor; ++color)
            {
                PieceSet oneJokerSet = bigSet;
                Piece removed = new Piece(number, color);
                oneJokerSet.replaceWithJoker(removed);
                allWithOneJoker.Add(oneJokerSet);

                // removePiece finds the tile in s2 and clears that joker bit, leaving the plain
                // three-colour group.
                oneJokerSet.removePiece(removed);
                allSets.Add(oneJokerSet);
            }

            // Builds groups with two real colours plus joker slots. A one-joker group has three
            // tiles and a two-joker group has four.
            for (uint color = 1; color <= Piece.maxColor; ++color)
            {
                PieceSet smallBigSet = new PieceSet();
                smallBigSet.addPiece(new Piece(number, color));

                for (uint nextColor = color + 1; nextColor <= Piece.maxColor; ++nextColor)
                {
                    PieceSet oneJokerSet = smallBigSet;
                    oneJokerSet.addPiece(new Piece(number, nextColor));

                    // Picks joker colours after nextColor, wrapping and skipping the real colours.
                    // With colours 1..4, color 1 and nextColor 2 give 3 then 4, and color 3 and
                    // nextColor 4 give 1 then 2.
                    uint jokerColor = nextColor;
                    next_color(ref jokerColor);
                    if (jokerColor == color)
                        next_color(ref jokerColor);
                    Piece removedPrev = new Piece(number, jokerColor);
                    oneJokerSet.addPiece(removedPrev);
                    oneJokerSet.replaceWithJoker(removedPrev);
                    allWithOneJoker.Add(oneJokerSet);

                    next_color(ref jokerColor);
                    if (jokerColor == color)
                        next_color(ref jokerColor);
                    if (jokerColor == nextColor)
                        next_color(ref jokerColor);
                    removedPrev = new Piece(number, jokerColor);
                    oneJokerSet.addPiece(removedPrev);
                    oneJokerSet.replaceWithJoker(removedPrev);
                    allWithTwoJokers.Add(oneJokerSet);
                }
            }
        }

        theirPossibleSets = new List<PieceSet>[] { allSets, allWithOneJoker, allWithTwoJokers };
    }

    /// <summary>
    /// Sums tile numbers, with the joker excluded. Each number is the bit's position in its 13-bit
    /// block plus one, so block bits 0 and 14 give 1 + 2 = 3.
    /// </summary>
    private static uint scoreOfBits(ulong bits)
    {
        bits &= ~JOKER_MASK;
        uint score = 0;
        while (bits != 0)
        {
            score += (uint)((DeBruijn.ffsl(bits) - 1) % 13 + 1);
            bits &= bits - 1;
        }
        return score;
    }
    private static uint numberOfBits(ulong bits)
    {
        return (uint)PopCount.Mixed(bits);
    }

    /// <summary>
    /// Bits present in s2 lose only the s2 copy; the rest are cleared from s1. Removing a doubled
    /// tile therefore leaves one copy.
    /// </summary>
    private void removeBits(ulong bits)
    {
        ulong jokers = ~(s2 & bits);
        s2 &= jokers;
        s1 &= ~(bits & jokers);
    }

    /// <summary>
    /// Bits already in s1 go to s2 as second copies; a third copy changes nothing.
    /// </summary>
    private void addBits(ulong bits)
    {
        ulong common = s1 & bits;
        s1 |= bits;
        s2 |= common;
    }

    public uint size { get { return (uint)(PopCount.Mixed(s1) + PopCount.Mixed(s2)); } }
    public uint score { get { return scoreOfBits(s1) + scoreOfBits(s2); } }
    /// <summary>
    /// Ranks a candidate set against a rack by matching first-copy tiles, their number sum and the
    /// jokers the rack can supply for the set's joker slots.
    /// </summary>
    public uint value(PieceSet rack)
    {
        ulong matches = s1 & rack.s1 & ~JOKER_MASK;
        uint jokersInSet = numberOfBits(s2);
        uint jokersInRack = rack.jokerCount;
        uint jokersToUse = System.Math.Min(jokersInRack, jokersInSet);
        // The match count is shifted by 7 so it outweighs any score. For example, 3 matches
        // numbered 4, 5, 6 with one usable joker give 15 + 384 + 1 = 400.
        return scoreOfBits(matches) + (numberOfBits(matches) << 7) + jokersToUse;
    }
    /// <summary>
    /// Counts unspecialized jokers, 0 to 2, as the joker bit in s1 and in s2.
    /// </summary>
    public uint jokerCount { get { return (((s1 & Piece.JOKER_BIT) != 0) ? (uint)1 : (uint)0) + (((s2 & Piece.JOKER_BIT) != 0) ? (uint)1 : (uint)0); } }

    public void removeNonSpecializedJokers() {
        s1 &= ~JOKER_MASK;
        s2 &= ~JOKER_MASK;
    }

    public PieceSet jokersOnly()
    {
        return new PieceSet(s1 & Piece.JOKER_BIT, s2 & Piece.JOKER_BIT);
    }

    public bool contains(PieceSet anotherSet)
    {
        // Tiles already doubled here cover anything; the rest must be in s1. A second copy is
        // covered only by a second copy here.
        ulong nonTrivial = ~s2 & anotherSet.s1;
        ulong nonTrivial2 = ~s2 & anotherSet.s2;
        return (~s1 & nonTrivial) == 0 && nonTrivial2 == 0;
    }

    public bool containsWithoutDoubles(ulong noDoubles)
    {
        return (~s1 & noDoubles) == 0;
    }

    /// <summary>
    /// A tile already in s1 goes into s2 as the second copy.
    /// </summary>
    public void addPiece(Piece piece)
    {
        var bits = piece.bits;
        if ((bits & s1) != 0)
            s2 |= bits;
        else
            s1 |= bits;
    }
    public void addPieces(IEnumerable<Piece> container)
    {
        foreach (Piece piece in container)
            addPiece(piece);
    }

    /// <summary>
    /// Takes the second copy first when there is one.
    /// </summary>
    public void removePiece(Piece piece)
    {
        var bits = piece.bits;
        if ((bits & s2) != 0)
            s2 &= ~bits;
        else
            s1 &= ~bits;
    }

    public bool containsPiece(Piece piece)
    {
        var bits = piece.bits;
        return (s1 & bits) != 0 || (s2 & bits) != 0;

    }

    /// <summary>
    /// Any joker piece matches on the joker bit alone, whatever tile it stands for.
    /// </summary>
    public bool containsPieceWithPossibleJoker(Piece piece)
    {
        var bits = piece.joker ? Piece.JOKER_BIT : piece.bits;
        return (s1 & bits) != 0 || (s2 & bits) != 0;

    }

    public void reset()
    {
        s1 = s2 = 0;
    }

    /// <summary>
    /// Removes anotherSet's real tiles, plus one joker per slot it fills, and returns what was
    /// actually removed.
    /// </summary>
    public PieceSet removeJokerless(PieceSet anotherSet)
    {
        ulong before1 = s1, before2 = s2;
        removeBits(anotherSet.s1);
        uint howManySpecialized = anotherSet.specializedJokerCount;
        while (howManySpecialized-- > 0)
            removeOneJoker();
        // XOR of the before and after words leaves exactly the bits that were cleared.
        return new PieceSet(s1 ^ before1, s2 ^ before2);
    }


    /// <summary>
    /// Clears the joker bit from s2 if set, else from s1, so a second joker goes first.
    /// </summary>
    public void removeOneJoker()
    {
        if ((s2 & Piece.JOKER_BIT) != 0)
            s2 &= ~JOKER_MASK;
        else
            s1 &= ~JOKER_MASK;
    }

    /// <summary>
    /// x is a copy, so the caller's set is unchanged. y's second copies are removed before its
    /// first copies, so both copies of a doubled tile come out.
    /// </summary>
    public static PieceSet operator -(PieceSet x, PieceSet y)
    {
        x.removeBits(y.s2);
        x.removeBits(y.s1);
        return x;
    }

    public static PieceSet operator |(PieceSet x, PieceSet y)
    {
        x.s1 |= y.s1;
        x.s2 |= y.s2;
        return x;
    }
    public void addSpecializedJokerPiece(Piece piece) { s2 |= piece.bits & ~JOKER_MASK; }

    /// <summary>
    /// Adds y's words as tiles, so overlaps become second copies.
    /// </summary>
    public static PieceSet operator +(PieceSet x, PieceSet y)
    {
        x.addBits(y.s1);
        x.addBits(y.s2);
        return x;
    }

    public static bool operator ==(PieceSet x, PieceSet y)
    {
        return x.s1 == y.s1 && x.s2 == y.s2;
    }
    public static bool operator !=(PieceSet x, PieceSet y)
    {
        return x.s1 != y.s1 || x.s2 != y.s2;
    }

    private static void next_color(ref uint color)
    {
        if (++color > Piece.maxColor)
            color = 1;
    }


    /// <summary>
    /// A joker count above 2 falls back to the joker-free list.
    /// </summary>
    public static List<PieceSet> possibleSets(uint withJokers)
    {
        return theirPossibleSets[(withJokers <= 2u) ? withJokers : 0];
    }

    /// <summary>
    /// Collects every precomputed set with no more jokers than pieces holds whose real tiles are
    /// all in pieces' first copies.
    /// </summary>
    public static List<PieceSet> setsIn(PieceSet pieces)
    {
        List<PieceSet> result = new List<PieceSet>();
        for (uint j = pieces.jokerCount, i = 0; i <= j; ++i)
            foreach (PieceSet set in theirPossibleSets[i])
                if (set.containedIn(pieces))
                    result.Add(set);
        return result;
    }

    /// <summary>
    /// Moves the tile from s1 to s2, marking that slot as filled by a joker.
    /// </summary>
    public void replaceWithJoker(Piece piece)
    {
        s1 &= ~piece.bits;
        s2 |= piece.bits;
    }

    public void removeJokers()
    {
        s2 = 0;
    }

    public Piece removeSpecializedJokerPiece(Piece piece)
    {
        s2 &= ~piece.bits;
        return piece;
    }

    /// <summary>
    /// Checks only real tiles; joker slots are not compared.
    /// </summary>
    public bool containedIn(PieceSet pieces)
    {
        return pieces.containsWithoutDoubles(s1);
    }


    /// <summary>
    /// True when this rack holds all of set's real tiles and at least as many jokers as the set's
    /// s2 count.
    /// </summary>
    public bool nonSpecializedContainsSpecialized(PieceSet set)
    {
        return containsWithoutDoubles(set.s1) && jokerCount >= set.specializedJokerCount;
    }





    public uint specializedJokerCount { get { return numberOfBits(s2); } }

    /// <summary>
    /// Lists unspecialized jokers first, then tiles in ascending bit order, taking each s2 bit as a
    /// joker standing for that tile.
    /// </summary>
    public List<Piece> getPieces()
    {
        List<Piece> result = new List<Piece>();
        for (uint c = jokerCount; c > 0; --c)
            result.Add(Piece.jokerPiece);

        long unspecialized = (long)s1 & ~(long)JOKER_MASK;
        long specialized = (long)s2 & ~(long)JOKER_MASK;
        while ((unspecialized | specialized) != 0)
        {
            // x & -x isolates the lowest set bit, which is why the words are handled as long.
            long lowest1 = unspecialized & (-unspecialized);
            long lowest2 = specialized & (-specialized);

            var lowest1Piece = new Piece((ulong)lowest1);
            var lowest2Piece = new Piece((ulong)(lowest2 | (long)JOKER_MASK));

            if (lowest1 == 0)
            {
                result.Add(lowest2Piece);
                specialized &= ~lowest2;
            }
            else if (lowest2 == 0)
            {
                result.Add(lowest1Piece);
                unspecialized &= ~lowest1;
            }
            else if (lowest1Piece < lowest2Piece)
            {
                result.Add(lowest1Piece);
                unspecialized &= ~lowest1;
            }
            else
            {
                result.Add(lowest2Piece);
                specialized &= ~lowest2;
            }
        }
        return result;
    }

    /// <summary>
    /// Fills a missing tile with one joker; it returns false and changes nothing if the tile is
    /// present.
    /// </summary>
    private bool specialize(Piece piece)
    {
        if (containsPiece(piece)) return false;
        addSpecializedJokerPiece(piece);
        removeOneJoker();
        return true;
    }

    /// <summary>
    /// Turns unspecialized jokers into slots. A single number gives a group filled with the missing
    /// colours; otherwise it is a run extended upward first, then downward.
    /// </summary>
    public PieceSet specialized()
    {
        if (jokerCount == 0) return this;
        PieceSet specializedJokerSet = this;

        ulong crushed = crushColors(s1);
        // All real tiles share one number, so jokers fill absent colours of that number, lowest
        // colour first.
        if (numberOfBits(crushed) == 1)
        {
            uint number = new Piece(crushed).number;
            for (uint color = 1; color <= Piece.maxColor && (specializedJokerSet.jokerCount > 0); ++color)
                specializedJokerSet.specialize(new Piece(number, color));
            return specializedJokerSet;
        }

        // The run colour is the lowest colour holding the lowest number. For example, red 5 and 6
        // with one joker gives red 7; with 12 and 13 at the top it gives 11.
        uint lowest = lowestNumber;
        uint specializedcolor = 1;
        while (!containsPiece(new Piece(lowest, specializedcolor))) ++specializedcolor;
        for (uint i = lowest + 1; i <= Piece.maxNumber && (specializedJokerSet.jokerCount > 0); ++i)
            specializedJokerSet.specialize(new Piece(i, specializedcolor));

        for (int i = (int)lowest - 1; i > 0 && (specializedJokerSet.jokerCount > 0); --i)
            specializedJokerSet.specialize(new Piece((uint)i, specializedcolor));
        return specializedJokerSet;
    }

    /// <summary>
    /// ORs the four colour blocks into one 13-bit mask of the numbers present; a 5 in two colours
    /// yields the single bit 4.
    /// </summary>
    private static uint crushColors(ulong s)
    {
        s &= ~JOKER_MASK;
        ulong result = 0;
        const uint mask = (1u << 13) - 1;
        for (int i = 0; i < 4; ++i)
            result |= mask & (s >> (i * 13));
        return (uint)result;
    }

    /// <summary>
    /// Legal means at least minSetSize tiles and either one number across colours or one colour
    /// with consecutive numbers.
    /// </summary>
    private static bool isLegalSet(ulong bits)
    {
        if (numberOfBits(bits) < minSetSize) return false;
        ulong crushed = crushColors(bits);


        if (numberOfBits(crushed) == 1) return true;

        bool sameColor = false;
        const int shift = 13;
        for (int i = 0; i < 4; ++i)
            if (bits == (crushed << (i * shift)))
            {
                sameColor = true;
                break;
            }
        if (sameColor)
        {
            int lowestNumber = DeBruijn.ffsl(crushed);
            // Adding the lowest bit carries through a contiguous run: 0b01110 + 0b00010 = 0b10000,
            // one bit, so the run is contiguous. 0b1011 + 1 = 0b1100 leaves two bits, so there is
            // a gap.
            ulong carried = crushed + ((ulong)1 << (lowestNumber - 1));
            if (numberOfBits(carried) == 1)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True if the set stays legal with one of its joker slots dropped. candidate1 drops the lowest
    /// slot and candidate2 keeps only the lowest.
    /// </summary>
    public bool containsFreeJoker
    {
        get
        {
            if (s2 == 0) return false;
            ulong joker1 = s2 & (s2 - 1);
            ulong candidate1 = s1 | joker1;
            if (isLegalSet(candidate1))
                return true;

            if (joker1 != 0)
            {
                ulong joker2 = s2 & (~joker1);
                ulong candidate2 = s1 | joker2;
                if (isLegalSet(candidate2))
                    return true;
            }
            return false;
        }
    }

    public uint lowestNumber {
        get
        {
            ulong bits1 = s1 & ~JOKER_MASK;
            ulong bits2 = s2 & ~JOKER_MASK;
            if (bits1 == 0 && bits2 == 0) return 0;
            // Above any number a 13-bit block can give, so an empty word never wins.
            const uint INFTY = 14;
            uint best1 = bits1 != 0 ? (uint)((DeBruijn.ffsl(bits1) - 1) % 13 + 1) : INFTY;
            uint best2 = bits2 != 0 ? (uint)((DeBruijn.ffsl(bits2) - 1) % 13 + 1) : INFTY;
            return best1 < best2 ? best1 : best2;
        }
    }

    /// <summary>
    /// Splits a set of at least two minimum sizes into consecutive chunks of minSetSize tiles in
    /// ascending bit order. A remainder is merged into the last chunk, so 7 tiles give chunks of 3
    /// and 4.
    /// </summary>
    public List<PieceSet> divide()
    {
        List<PieceSet> sets = new List<PieceSet>();


        if (size < minSetSize * 2) return sets;


        {
            // Assigning this replaces the caller's value with its specialized form.
            this = specialized();
            ulong bits1 = s1, bits2 = s2;


            ulong lowestBit1 = 0, lowestBit2 = 0;

            PieceSet acc = new PieceSet();

            uint cnt = 0;
            while ((bits1 | bits2) != 0)
            {
                // A large sentinel stands in for an empty word, so the other word's lowest bit is
                // taken.
                lowestBit1 = bits1 != 0 ? bits1 & (~bits1 + 1) : 18446744073709551614u;
                lowestBit2 = bits2 != 0 ? bits2 & (~bits2 + 1) : 18446744073709551614u;
                if (lowestBit1 < lowestBit2)
                {
                    acc.s1 |= lowestBit1;
                    bits1 &= bits1 - 1;
                }
                else
                {
                    acc.s2 |= lowestBit2;
                    bits2 &= bits2 - 1;
                }

                if (++cnt == minSetSize)
                {
                    sets.Add(acc);
                    acc.reset();
                    cnt = 0;
                }
            }
            if (cnt > 0)
                sets[sets.Count - 1] |= acc;
        }
        return sets;
    }

    /// <summary>
    /// Joins sets from begin up to end. Each joker slot becomes a plain joker piece, and a second
    /// joker lands in s2 through addPiece.
    /// </summary>
    public static PieceSet piecesInSets(List<PieceSet> list, int begin, int end)
    {
        PieceSet piecesInSet = new PieceSet();
        for (int i = begin; i < end; ++i)
        {
            PieceSet set = list[i];
            uint specialized = set.specializedJokerCount;
            if (specialized > 0)
            {
                set.removeJokers();
                piecesInSet += set;
                for (uint howMany = 0; howMany < specialized; ++howMany)
                    piecesInSet.addPiece(Piece.jokerPiece);
            }
            else
                piecesInSet += set;
        }
        return piecesInSet;
    }

    /// <summary>
    /// Removes y's real tiles, then one joker piece per joker slot in y.
    /// </summary>
    public void RemoveSetFromBitset(PieceSet y)
    {
        removeBits(y.s1);
        for (uint i = y.specializedJokerCount; i > 0; i--) removePiece(Piece.jokerPiece);
    }

    public static PieceSet RemoveSetFromBitset(PieceSet x, PieceSet y)
    {
        x.RemoveSetFromBitset(y);
        return x;
    }

    public override int GetHashCode()
    {
        return s1.GetHashCode() ^ s2.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        return (obj is PieceSet && ((PieceSet)obj).s1 == s1) && ((PieceSet)obj).s2 == s2;
    }

    /// <summary>
    /// Prints tiles in ascending bit order. Bits from the second word are printed as jokers when
    /// bits1AreJokers is set and as second copies otherwise.
    /// </summary>
    public static string ToString(ulong bits0, ulong bits1, bool bits1AreJokers)
    {
        StringBuilder resultBuilder = new StringBuilder(400);
        while ((bits0 | bits1) != 0)
        {
            var lowestBit = bits0 | bits1;
            lowestBit &= ~(lowestBit - 1);
            bool firstBits = (bits0 & lowestBit) != 0;
            if (firstBits)
                bits0 ^= lowestBit;
            else
                bits1 ^= lowestBit;

            resultBuilder.Append(Piece.ToString(lowestBit, !firstBits && bits1AreJokers, !firstBits && !bits1AreJokers ? 1 : 0)).Append(' ');
        }
        return resultBuilder.Length == 0 ? string.Empty : resultBuilder.ToString(0, resultBuilder.Length - 1);
    }

    public string ToString(bool bits1AreJokers)
    {
        return ToString(s1, s2, bits1AreJokers);
    }

    public override string ToString()
    {
        return ToString(s1, s2, true);
    }

    public static PieceSet Parse(string s)
    {
        return new PieceSet(Piece.ParseList(s));
    }
    /// <summary>
    /// Null or blank input gives an empty list. Sets are split on '|' or ',' with any surrounding
    /// spaces, so "a | b,c" yields three sets.
    /// </summary>
    public static List<PieceSet> ParseList(string s)
    {
        List<PieceSet> res = new List<PieceSet>();
        if (s != null) s = s.Trim();
        if (!string.IsNullOrEmpty(s))
        {
            string[] sets = Regex.Split(s, @"\s*[|,]\s*");
            foreach (var set in sets)
                res.Add(PieceSet.Parse(set));
        }
        return res;
    }
}
