/*
 * Bridges card lists and piece bitsets around Arti. Go converts the board and the hand and runs
 * bestCombination without tactics. When level is above zero, pieces are left over and the stack
 * still has cards, it runs again with tactics. The result goes back to card lists, the last of
 * them being the hand left over. Tactics add the hand's jokers back to the leftover, strip free
 * jokers from placed sets and, at level 2, may fold small sets back into the hand.
 */
using System.Collections.Generic;

public class Integ {
    public static Piece piece(Card c) {
        // Card values and colors are zero-based and piece ones one-based: Value 0, Color 2 becomes
        // Piece(1, 3), and pieceToCard undoes this.
        return c.IsJoker ? Piece.jokerPiece : new Piece((uint)(c.Value + 1U), (uint)(c.Color + 1U));
    }

    public static PieceSet pieceBitset(List<Card> cards) {
        PieceSet ps;
        ps = new PieceSet();
        foreach (Card card in cards) {
            ps.addPiece(piece(card));
        }
        return ps;
    }

    public static PieceSet pieceSet(List<Card> cards) {
        PieceSet ps;
        ps = new PieceSet();
        foreach (Card card in cards) {
            Piece pc = piece(card);
            ps.addPiece(pc);
            if (card.IsJoker && !pc.joker) {
                ps.replaceWithJoker(pc);
            }
        }
        return ps;
    }

    public static List<PieceSet> pieceSets(List<List<Card>> cardsGroup) {
        List<PieceSet> ss = new List<PieceSet>();
        for (int i = 0; i < cardsGroup.Count; ++i) {
            ss.Add(pieceSet(cardsGroup[i]));
        }
        return ss;
    }

    private static List<Card> GetSeqFromPieceSet(PieceSet pieceSet) {
        List<Card> seq = new List<Card>();
        foreach (Piece p in pieceSet.getPieces()) {
            Card c = pieceToCard(p);
            seq.Add(c);
        }
        return seq;
    }

    private static Card pieceToCard(Piece p) {
        return new Card {
            Value = (int)p.number - 1,
            Color = (int)p.color - 1,
            IsJoker = p.joker
        };
    }

    private static List<PieceSet> bestCombination(PieceSet hand, List<PieceSet> board, bool useTactics, int level, int seed) {
        Common data = new Common();
        // A copy, because Arti reorders and removes from the list it gets, and Go may call this
        // twice with the same board.
        data.itsSets = new List<PieceSet>(board);
        
        // Prepare for tactics
        PieceSet singleJokers = useTactics ? hand.jokersOnly() : default(PieceSet);

        // Prepare for strategy
        if (useTactics && level == 2) {
            hand.removeNonSpecializedJokers(); // 확정되지 않은 조커는 버리고
        }

        // real calculation
        Arti.updateStrength();
        Arti arti = new Arti(seed);
        arti.itsRack = hand;
        List<PieceSet> result = arti.bestCombination(data);

        int finalIndex = result.Count - 1;

        if (useTactics) {
            result[finalIndex] += singleJokers;
            PieceSet boardPieces = PieceSet.piecesInSets(board, 0, board.Count);
            // Walks the placed sets from last to first, with boardPieces tracking board pieces not
            // yet matched to a set; the snapshot shows whether a set took any of them.
            for (int u = finalIndex - 1; u >= 0; --u) {
                var boardBefore = new PieceSet(boardPieces);
                var us = result[u];
                var freeJokers = removeFreeJokers(ref us, boardPieces);
                if (freeJokers.size > 0u) {
                    result[u] = us;
                    result[finalIndex] += boardPieces.removeJokerless(freeJokers);
                }
                boardPieces.removeJokerless(us);
                // At level 2, a set scoring 15 or less that took no board pieces goes back into
                // the hand. The post-decrement keeps finalIndex on the leftover after RemoveAt
                // shifts it down: with 5 entries the leftover moves from index 4 to 3.
                if (level == 2 && us.score <= 15u && (boardPieces == boardBefore)) {
                    result[finalIndex--] += us;
                    result.RemoveAt(u);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Touches only sets of more than three pieces and never cuts them below three. Jokers that
    /// b.containsPieceWithPossibleJoker rejects come off the front, then the back, and from
    /// anywhere when the ends share a number; indices refer to the piece list read at the start.
    /// </summary>
    private static PieceSet removeFreeJokers(ref PieceSet c, PieceSet b) {
        PieceSet result = new PieceSet();
        if (c.size > 3u) {
            List<Piece> ps = c.getPieces();
            int i = 0;
            while (ps[i].joker && !b.containsPieceWithPossibleJoker(ps[i]) && c.size > 3u) {
                result.addSpecializedJokerPiece(c.removeSpecializedJokerPiece(ps[i])); i++;
            }
            int j = ps.Count - 1;
            while (ps[j].joker && !b.containsPieceWithPossibleJoker(ps[j]) && c.size > 3u) {
                result.addSpecializedJokerPiece(c.removeSpecializedJokerPiece(ps[j])); j--;
            }
            if (c.size > 3u) {
                if (ps[i].number == ps[j].number) {
                    foreach (var p in ps) {
                        if (p.joker && !b.containsPieceWithPossibleJoker(p)) {
                            result.addSpecializedJokerPiece(c.removeSpecializedJokerPiece(p));
                            if (c.size == 3u) { break; }
                        }
                    }
                }
            }
            result.removeNonSpecializedJokers();
        }
        return result;
    }

    public static List<List<Card>> Go(List<List<Card>> boardState, List<Card> handState, int level, int seed, bool stackIsEmpty) {
        List<PieceSet> boardSets = pieceSets(boardState);
        PieceSet handSet = pieceBitset(handState);
        List<PieceSet> result = bestCombination(handSet, boardSets, false, level, seed);
        PieceSet leftover = result[result.Count - 1];
        if (level > 0 && leftover.size > 0u && !stackIsEmpty) {
            result = bestCombination(handSet, boardSets, true, level, seed);
            leftover = result[result.Count - 1];
        }

        List<List<Card>> newSeqs = new List<List<Card>>();
        for (int k = 0; k < result.Count; ++k) {
            newSeqs.Add(GetSeqFromPieceSet(result[k]));
        }
        return newSeqs;
    }
}
