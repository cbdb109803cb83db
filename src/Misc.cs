/*
 * Small helpers: a maximum search, a seeded in-place shuffle, and GenerateTestCode overloads that
 * print C# statements rebuilding a hand and a table and calling Arti.bestCombination.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public static class Misc {
    /// <summary>
    /// Keeps the first of equal maxima, since only a strictly greater element replaces it; an empty
    /// collection gives default(T), which is null for lists.
    /// </summary>
    public static T max_element<T>(IEnumerable<T> collection, IComparer<T> comparer) {
        T max;
        using (var e = collection.GetEnumerator()) {
            if (e.MoveNext()) {
                max = e.Current;
                while (e.MoveNext()) {
                    if (comparer.Compare(max, e.Current) < 0) {
                        max = e.Current;
                    }
                }
            }
            else {
                max = default(T);
            }
        }
        return max;
    }

    /// <summary>
    /// Fisher–Yates from the end over the first count items, with 0 meaning all; the same seed
    /// gives the same order. With 3 items, index 2 swaps with Next(3), index 1 with Next(2) and
    /// index 0 with itself.
    /// </summary>
    public static void Shuffle(this IList list, int seed, int count = 0) {
        Random rng = new Random(seed);
        if (count == 0) { count = list.Count; }
        while (count > 0) {
            int k = rng.Next(count--);
            object value = list[count];
            list[count] = list[k];
            list[k] = value;
        }
    }

    public static string GenerateTestCode(this Piece piece) {
        return string.Format("new Piece({0}, {1})", piece.number, piece.color);
    }

    public static string GenerateTestCode(this PieceSet pieceSet, string pieceSetName) {
        StringBuilder sb = new StringBuilder();
        foreach (Piece p in pieceSet.getPieces()) {
            sb.AppendFormat("{0}.addPiece({1});{2}", pieceSetName, p.GenerateTestCode(), "\n");
        }
        return sb.ToString();
    }

    public static string GenerateTestCode(this List<PieceSet> list, string listName) {
        // Each set becomes a fresh p filled by addPiece calls and added to listName, after the
        // shared declaration.
        StringBuilder sb = new StringBuilder("PieceSet p;\n");
        foreach (PieceSet set in list) {
            sb.AppendFormat("p = new PieceSet();\n{0}{1}.Add(p);\n\n", set.GenerateTestCode("p"), listName);
        }
        return sb.ToString();
    }

    public static string GenerateTestCode(string hand, string boardGroups) {
        return GenerateTestCode(PieceSet.Parse(hand), PieceSet.ParseList(boardGroups));
    }

    public static string GenerateTestCode(PieceSet handPieces, List<PieceSet> boardPieces) {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Common table = new Common();");
        sb.AppendLine(boardPieces.GenerateTestCode("table.itsSets"));
        sb.AppendLine("Arti arti = new Arti();");
        sb.AppendLine(handPieces.GenerateTestCode("arti.itsRack"));
        sb.AppendLine("List<PieceSet> combination = arti.bestCombination(table);");
        return sb.ToString();
    }
}
