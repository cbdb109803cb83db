/*
 * Holds the sets on the table; ToString joins them with ", " and cuts the trailing separator,
 * giving an empty string when there are none.
 */
using System.Collections.Generic;
using System.Text;

public class Common {
    public List<PieceSet> itsSets;

    public Common() { itsSets = new List<PieceSet>(); }

    public override string ToString() {
        StringBuilder sb = new StringBuilder(400);
        foreach (PieceSet set in itsSets) {
            sb.Append(set.ToString(false)).Append(", ");
        }
        return sb.Length == 0 ? string.Empty : sb.ToString(0, sb.Length - 2);
    }
}
