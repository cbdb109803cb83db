/*
 * Holds a tile as a 64-bit mask: bit 52 flags a joker, and the lowest other set bit gives number
 * and color, with thirteen numbers to a color. Equality compares the whole mask, while < and >
 * compare numbers only. Text is parsed from and formatted to forms such as "7H", "j10h" or "J".
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

public partial struct Piece {
    private ulong itsBits;

    public const uint maxColor = 4u;
    public const uint maxNumber = 13u;
    public const uint sameTileCount = 2u;
    public const uint jokerCount = 2u;
    public const ulong JOKER_BIT = 0x10000000000000;
    /// <summary>
    /// Every bit except JOKER_BIT.
    /// </summary>
    public const ulong NON_JOKER_BITS = 0xFFEFFFFFFFFFFFFF;

    public Piece(ulong bits) {
        itsBits = bits;
    }

    public ulong bits { get { return itsBits; } }
    /// <summary>
    /// Lowest set bit at index 15 (ffsl 16) gives number 3, color 2. A bare joker has no other bit,
    /// so ffsl returns 0 and it reads as number 0, color 1.
    /// </summary>
    public uint number { get { return (uint)((DeBruijn.ffsl(itsBits & NON_JOKER_BITS) - 1) % 13L + 1L); } }
    public uint color { get { return (uint)((DeBruijn.ffsl(itsBits & NON_JOKER_BITS) - 1) / 13L + 1L); } }
    public bool joker { get { return (itsBits & JOKER_BIT) != JOKER_BIT ? false : true; } }
    public static Piece jokerPiece { get { return new Piece(JOKER_BIT); } }

    public static bool operator ==(Piece x, Piece y) {
        return (x.itsBits == y.itsBits);
    }

    public static bool operator !=(Piece x, Piece y) {
        return (x.itsBits != y.itsBits);
    }

    public static bool operator <(Piece x, Piece y) {
        return (x.number < y.number);
    }

    public static bool operator >(Piece x, Piece y) {
        return (x.number > y.number);
    }

    public override int GetHashCode() {
        return itsBits.GetHashCode();
    }

    /// <summary>
    /// obj가 Piece이고 itsBits가 같을 때 true를 반환한다.
    /// 그 외에는 false를 반환한다.
    /// </summary>
    public override bool Equals(object obj) {
        return obj != null && obj is Piece && ((Piece)obj).itsBits == itsBits;
    }

    /// <summary>
    /// Suit 5 means no number and prints only J or j. Otherwise the suit indexes " cdhs", whose
    /// leading space maps suits 1 to 4 to letters. Series 0 prints upper case, and a joker with a
    /// number also uses the upper-case suit.
    /// </summary>
    public static string ToString(int number, int suit, bool isJoker, int series) {

        bool isOriginal = (series == 0);
        bool hasNumber = (suit != 5L);
        StringBuilder sb = new StringBuilder(4);

        if (isJoker || !hasNumber) {
            sb.Append(isOriginal ? 'J' : 'j');
        }
        if (hasNumber && number != 0) {
            sb.Append(number).Append((!(isOriginal || isJoker) ? " cdhs" : " CDHS")[suit]);
        }
        return sb.ToString();
    }

    public static string ToString(ulong bit, bool isJoker, int series) {
        if ((bit & JOKER_BIT) != 0UL) { isJoker = true; }
        int n = DeBruijn.ffsl(bit & NON_JOKER_BITS) - 1;
        return ToString((int)(n % 13L + 1L), (int)(n / 13L + 1L), isJoker, series);
    }

    public override string ToString() {
        return ToString(itsBits, joker, 0);
    }

    /// <summary>
    /// A lone J or j parses as a joker with number 0. Otherwise the number lies between an optional
    /// J prefix and the suit letter, suit comes back as 0 to 3, and series is 1 if any letter is
    /// lower case. "j10h" gives 10, 2, joker, series 1.
    /// </summary>
    public static bool Parse(string s, out int number, out int suit, out bool isJoker, out int series) {

        number = suit = series = 0;
        s = s.Trim();

        isJoker = (s[0] == 'J' || s[0] == 'j');
        if (isJoker) {
            series = (s[0] == 'J' ? 0 : 1);
            if (s.Length == 1) {
                return true;
            }
        }
        if (!int.TryParse(s.Substring(isJoker ? 1 : 0, s.Length - (isJoker ? 2 : 1)), out number)) {
            return false;
        }
        switch (s[s.Length - 1]) {
            case 'C': case 'c': suit = 0; break;
            case 'D': case 'd': suit = 1; break;
            case 'H': case 'h': suit = 2; break;
            case 'S': case 's': suit = 3; break;
            default: return false;
        }
        series = (s.ToUpper() == s ? 0 : 1);
        return true;
    }

    public static Piece Parse(string s) {
        if (!string.IsNullOrEmpty(s)) {
            int number = 0, suit = 0, series = 0;
            bool isJoker = false;
            if (Piece.Parse(s, out number, out suit, out isJoker, out series)) {
                // A parsed joker keeps no number; failure gives default(Piece), with mask 0.
                return (isJoker ? jokerPiece : new Piece((uint)number, (uint)(suit + 1)));
            }
        }
        return default(Piece);
    }

    public static List<Piece> ParseList(string s) {
        var result = new List<Piece>();
        if (s != null) { s = s.Trim(); }
        if (!string.IsNullOrEmpty(s)) {
            var words = Regex.Split(s, @"\s+");
            foreach (string word in words) {
                result.Add(Parse(word));
            }
        }
        return result;
    }
}
