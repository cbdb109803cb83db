/*
 * Encodes cards as single bits of a ulong, suit s holding bits 16*s to 16*s+15, and converts
 * between bits, (number, suit) pairs and short text. The bitset ToString overloads peel off the
 * lowest set bit, decode it with BitToCard and format it with the card-level overloads, so output
 * runs from suit C to S and from low to high numbers. Parse reads the series-aware text form back.
 */
using System.Text;
using System;
using System.Linq;
static public class Algo
{
   public const int JokerNumber = 14; 
   public const int JokerSuit = 3;
   /// <summary>
   /// Bit(14, 3) lands on bit 61 (14 + 48 - 1); NonJokerBits is its complement, a mask that clears
   /// the Joker from a card set.
   /// </summary>
   public static readonly ulong JokerBit; 
   public static readonly ulong NonJokerBits; 
   
   static Algo () 
   {
      JokerBit = Bit (JokerNumber, JokerSuit); 
      NonJokerBits = ~JokerBit; 
   }

   // cards are represented as single bits of a ulong, each suit taking 16 bits
   
   public static ulong Bit(int number, int suit) // number == 14 and suit == 3 only for Joker
   {
      // Number n of suit s maps to bit n - 1 + 16*s: Bit(1, 0) is 1 and Bit(13, 3) is 1 << 60, so
      // numbers 1 to 13 fill the low 13 bits of each suit block.
      return (1ul << (number + suit * 16 - 1));
   }
   
   /// <summary>
   /// Takes a single set bit: up to three 16-bit shifts count the suit, then the remaining power of
   /// two gives the number. Example: 1 &lt;&lt; 36 shifts twice to 16, giving number 5, suit 2.
   /// Zero leaves number 0 and suit 0, and a value with several set bits matches no case, so number
   /// stays 0.
   /// </summary>
   public static void BitToCard (ulong bit, out int number, out int suit)
   {
      number = suit = 0;
      if (bit == 0)
         return;
      if ((bit & 0xffff)==0)
      {
         bit >>= 16; // > 16
         ++suit;
      }
      if ((bit & 0xffff) == 0)
      {
         bit >>= 16;
         ++suit;
      }
      if ((bit & 0xffff) == 0)
      {
         bit >>= 16;
         ++suit;
      }
      switch (bit)
      {
         case 1:    number =  1;     break;
         case 2:    number =  2;     break;
         case 4:    number =  3;     break;
         case 8:    number =  4;     break;
         case 16:   number =  5;     break;
         case 32:   number =  6;     break;
         case 64:   number =  7;     break;
         case 128:  number =  8;     break;
         case 256:  number =  9;     break;
         case 512:  number =  10;    break;
         case 1024: number =  11;    break;
         case 2048: number =  12;    break;
         case 4096: number =  13;    break;
         case 8192: number =  JokerNumber; break;
         default:   break;
     }
   }

   /// <summary>
   /// A Joker number prints as "J" alone; any other card prints its number and a letter from
   /// "CDHS", with a "J" prefix when isJoker is set, so (10, 1, false) gives "10D".
   /// </summary>
   public static string ToString(int number, int suit, bool isJoker) // number == 14 and suit == 3 only for Joker
   {
      return (number == JokerNumber 
      ? "J" 
      : String.Format("{0}{1}{2}", (isJoker) ? "J" : String.Empty , number, "CDHS" [suit])
      );
   }
   
   /// <summary>
   /// Series 0 prints uppercase and any other series lowercase, but a Joker-flagged card keeps an
   /// uppercase suit letter: (5, 2, false, 1) gives "5h", (5, 2, true, 1) gives "j5H", and (14, 3,
   /// false, 0) gives "J". Number 0 without the Joker flag gives an empty string.
   /// </summary>
   public static string ToString(int number, int suit, bool isJoker, int series) // number == 14 and suit == 3 only for Joker
   {
      bool isOriginal = series == 0;
      bool isJokerNum = number == JokerNumber;
      var sb = new StringBuilder(4);
      if (isJoker || isJokerNum)
         sb.Append(isOriginal ? 'J' : 'j');
      if (number != 0 && !isJokerNum)
      {
           sb.Append(number).Append(((isOriginal || isJoker) ? "CDHS" : "cdhs") [suit]);
      }
      return sb.ToString();
   }
   
   /// <summary>
   /// Needs at least one character after trimming. The digits between an optional leading J/j and
   /// the final suit letter become the number, and a lone "J" or "j" succeeds with number 0.
   /// Example: "10D" gives number 10, suit 1, series 0.
   /// </summary>
   public static bool Parse(string s, out int number, out int suit, out bool isJoker, out int series)
   {
      number = suit = series = 0;
      s = s.Trim();
      isJoker = s[0] == 'J' || s[0] == 'j';
      if (isJoker)
      {
         series=(s[0] == 'J')? 0 : 1;
         if (s.Length == 1)
            return true;
      }
      if (! int.TryParse (s.Substring(isJoker ? 1 : 0, s.Length-(isJoker ? 2 : 1)), out number))
         return false;
      switch (s[s.Length-1])
      {
         // be consistent, use uppercase for original and lowercase for doubles
         case 'C':
         case 'c':
            suit = 0; break;
         case 'D':
         case 'd':
            suit = 1; break;
         case 'H':
         case 'h':
            suit = 2; break;
         case 'S':
         case 's':
            suit = 3; break;
         default:
            return false;
      }
      // Overrides the series taken from the prefix: any lowercase letter gives 1, so "J5h" and
      // "j5H" both end as series 1.
      series = s.ToUpper() == s ? 0 : 1;
      return true;
   }
   
   public static string ToString(ulong bits)
   {
      var sb = new StringBuilder(174); // the suits + overhead
      while (bits != 0)
      {
         // Extract bit:
         ulong bit = bits & (~bits + (ulong)1);

         // Process bit:
         bits ^= bit;
         
         //store the card it to s:
         int number, suit;
         BitToCard (bit, out number, out suit);
         // Cards come out lowest bit first, so Bit(1, 0) | Bit(3, 1) gives "1C 3D"; the trailing
         // space is cut below, and an empty set gives String.Empty.
         sb.Append(ToString(number, suit, false)).Append(' ');
      }
      return sb.Length == 0 ? String.Empty : sb.ToString(0, sb.Length-1);
   }
   
   public static string ToString(ulong bits0, ulong bits1, bool bits1AreJokers)
   {
      var sb = new StringBuilder(100 * 4); // more than enough unless a lot of numbers are defined for complex sequences
      while (bits0 != 0 || bits1 != 0)
      {
         ulong bits01 = bits0 | bits1;
         ulong bit = bits01 & (~bits01 + (ulong)1);
         // A card present in both sets is taken from bits0 first and cleared only there, so the
         // next pass picks it again from bits1 and prints it a second time as series 1.
         bool isBits0 = (bits0 & bit) != 0;
         if (isBits0)
            bits0 ^= bit;
         else
            bits1 ^= bit;
         int number, suit;
         BitToCard (bit, out number, out suit);
         sb.Append(ToString(number, suit, !isBits0 && bits1AreJokers, isBits0 ? 0 : 1)).Append(' ');
      }
      return sb.Length == 0 ? String.Empty : sb.ToString(0, sb.Length-1);
   }
}
