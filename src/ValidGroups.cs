/*
 * Builds once, in the static constructor, every valid run and same-number group as DeckBits. They
 * go into separate tables for none, one and two positions filled by jokers, plus a set holding all
 * of them. Of folds a hand and returns every pattern it covers, scanning a joker table only when
 * the hand has that many jokers; Contains checks membership.
 */
using System.Collections.Generic;

public class ValidGroups {
    private static DeckBits[] validGroupsWithoutJokers;
    private static DeckBits[] validGroupsWithOneJoker;
    private static DeckBits[] validGroupsWithTwoJokers;
    private static HashSet<DeckBits> validBits;

    static ValidGroups() {
        List<DeckBits> noJokerGroups = new List<DeckBits>(185);
        List<DeckBits> oneJokerGroups = new List<DeckBits>(602);
        List<DeckBits> twoJokerGroups = new List<DeckBits>(862);
        validBits = new HashSet<DeckBits>();

        for (int suit = 0; suit < 4; ++suit) {
            for (int start = 1; start < 12; ++start) {
                int card = start;
                // seq = start_card seq_of_cards
                DeckBits seq = new DeckBits(card++, suit, false, 0); // start_card
                seq.Add(card++, suit, 0); // first card of seq_of_cards
                // Runs start at 1 to 11 and grow from three to at most five cards without passing
                // 13; start 10 gives 10–12 and 10–13.
                for (int stop = System.Math.Min(start + 5, 14); card < stop; ++card) {
                    seq.Add(card, suit, 0); // next card of seq_of_cards
                    // incrementally expanding the sequence by one card
                    AppendToList(0, noJokerGroups, seq);
                    // Each position of the run gets a Jokerless variant for the one-joker table,
                    // and each later position gets a Jokerlessless one on top for the two-joker
                    // table, so every pair is made once.
                    for (int jokerIndex = start; jokerIndex <= card; ++jokerIndex) {
                        DeckBits jokerlessSuit1 = AppendToList(1, oneJokerGroups, seq.Jokerless(jokerIndex, suit));
                        for (int i = jokerIndex + 1; i <= card; ++i) {
                            AppendToList(2, twoJokerGroups, jokerlessSuit1.Jokerlessless(i, suit));
                        }
                    }
                }
            }
        }
        for (int number = 1; number < 14; ++number) {
            // group = number same_under_card
            DeckBits group;
            group = new DeckBits(); // just number
            for (int suit = 0; suit < 4; ++suit) {
                group.Add(number, suit, 0); // number same_under_card
            }
            AppendToList(0, noJokerGroups, group);
            // From the four-suit group come the three-suit groups from Without and the Jokerless
            // and Jokerlessless variants over later suits, so each suit combination is built once.
            for (int suit1 = 0; suit1 < 4; ++suit1) {
                DeckBits under_4 = AppendToList(0, noJokerGroups, group.Without(number, suit1));
                DeckBits under_3 = AppendToList(1, oneJokerGroups, group.Jokerless(number, suit1));
                for (int suit2 = suit1 + 1; suit2 < 4; ++suit2) {
                    AppendToList(2, twoJokerGroups, under_3.Jokerlessless(number, suit2));
                    DeckBits under_2 = AppendToList(1, oneJokerGroups, under_4.Jokerless(number, suit2));
                    for (int suit3 = suit2 + 1; suit3 < 4; ++suit3) {
                        AppendToList(2, twoJokerGroups, under_2.Jokerlessless(number, suit3));
                    }
                }
            }
        }
        // Sorting with DeckBits.CompareTo fixes the order in which Of reports matches.
        validGroupsWithoutJokers = SortedArray(noJokerGroups);
        validGroupsWithOneJoker = SortedArray(oneJokerGroups);
        validGroupsWithTwoJokers = SortedArray(twoJokerGroups);
    }

    public static DeckBitsList Of(DeckBits bits) {
        DeckBitsList result = new DeckBitsList();
        // The joker count is read before Fold is called.
        int jokers = bits.Jokers;
        bits.Fold();
        foreach (DeckBits group in validGroupsWithoutJokers) {
            if (bits.FoldedContainsJokerless(group)) {
                result.Add(group);
            }
        }
        if (jokers > 0) {
            foreach (DeckBits group in validGroupsWithOneJoker) {
                if (bits.FoldedContainsJokerless(group)) {
                    result.Add(group);
                }
            }
        }
        if (jokers > 1) {
            foreach (DeckBits group in validGroupsWithTwoJokers) {
                if (bits.FoldedContainsJokerless(group)) {
                    result.Add(group);
                }
            }
        }
        return result;
    }

    public static bool Contains(DeckBits bits) {
        return validBits.Contains(bits);
    }

    private static DeckBits AppendToList(int num, List<DeckBits> list, DeckBits item) {
        // Every pattern also goes into validBits, so Contains covers all three tables; the item is
        // returned for chaining.
        list.Add(item);
        validBits.Add(item);
        return item;
    }

    private static DeckBits[] SortedArray(List<DeckBits> list) {
        list.Sort(DeckBits.CompareTo);
        return list.ToArray();
    }
}
