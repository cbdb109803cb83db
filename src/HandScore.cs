/* Scores a hand by table lookup: each 16-bit suit of the ulong is split into
   a low byte and a high byte (7 bits used), and the scores are summed. */
public class HandScore 
{
   public const int JokerScore = 30;
   
   /// <summary>
   /// Indexed by the low byte of one suit, which holds the bits for numbers 1 to 8; its 256 entries
   /// cover every combination of those cards.
   /// </summary>
   private static byte[] lowByteScore =
   {
      0, 1, 2, 3, 3, 4, 5, 6,
      4, 5, 6, 7, 7, 8, 9, 10,
      5, 6, 7, 8, 8, 9, 10, 11,
      9, 10, 11, 12, 12, 13, 14, 15,
      6, 7, 8, 9, 9, 10, 11, 12,
      10, 11, 12, 13, 13, 14, 15, 16,
      11, 12, 13, 14, 14, 15, 16, 17,
      15, 16, 17, 18, 18, 19, 20, 21,
      7, 8, 9, 10, 10, 11, 12, 13,
      11, 12, 13, 14, 14, 15, 16, 17,
      12, 13, 14, 15, 15, 16, 17, 18,
      16, 17, 18, 19, 19, 20, 21, 22,
      13, 14, 15, 16, 16, 17, 18, 19,
      17, 18, 19, 20, 20, 21, 22, 23,
      18, 19, 20, 21, 21, 22, 23, 24,
      22, 23, 24, 25, 25, 26, 27, 28,
      8, 9, 10, 11, 11, 12, 13, 14,
      12, 13, 14, 15, 15, 16, 17, 18,
      13, 14, 15, 16, 16, 17, 18, 19,
      17, 18, 19, 20, 20, 21, 22, 23,
      14, 15, 16, 17, 17, 18, 19, 20,
      18, 19, 20, 21, 21, 22, 23, 24,
      19, 20, 21, 22, 22, 23, 24, 25,
      23, 24, 25, 26, 26, 27, 28, 29,
      15, 16, 17, 18, 18, 19, 20, 21,
      19, 20, 21, 22, 22, 23, 24, 25,
      20, 21, 22, 23, 23, 24, 25, 26,
      24, 25, 26, 27, 27, 28, 29, 30,
      21, 22, 23, 24, 24, 25, 26, 27,
      25, 26, 27, 28, 28, 29, 30, 31,
      26, 27, 28, 29, 29, 30, 31, 32,
      30, 31, 32, 33, 33, 34, 35, 36 
   };
   
   /// <summary>
   /// Indexed by bits 8 to 14 of one suit, which hold numbers 9 to 13 and, in the top suit, the
   /// position Algo.Bit gives the Joker; Mixed masks the index to 7 bits, so it stays below 128.
   /// </summary>
   private static byte[] highByteScore =
   {
      00, 09, 10, 19, 11, 20, 21, 30,
      12, 21, 22, 31, 23, 32, 33, 42,
      13, 22, 23, 32, 24, 33, 34, 43,
      25, 34, 35, 44, 36, 45, 46, 55,
      30, 39, 40, 49, 41, 50, 51, 60,
      42, 51, 52, 61, 53, 62, 63, 72,
      43, 52, 53, 62, 54, 63, 64, 73,
      55, 64, 65, 74, 66, 75, 76, 85,
      30, 39, 40, 49, 41, 50, 51, 60,
      42, 51, 52, 61, 53, 62, 63, 72,
      43, 52, 53, 62, 54, 63, 64, 73,
      55, 64, 65, 74, 66, 75, 76, 85,
      60, 69, 70, 79, 71, 80, 81, 90,
      72, 81, 82, 91, 83, 92, 93, 102,
      73, 82, 83, 92, 84, 93, 94, 103,
      85, 94, 95, 104, 96, 105, 106, 115,
      30, 39, 40, 49, 41, 50, 51, 60,
      42, 51, 52, 61, 53, 62, 63, 72,
      43, 52, 53, 62, 54, 63, 64, 73,
      55, 64, 65, 74, 66, 75, 76, 85,
      60, 69, 70, 79, 71, 80, 81, 90,
      72, 81, 82, 91, 83, 92, 93, 102,
      73, 82, 83, 92, 84, 93, 94, 103,
      85, 94, 95, 104, 96, 105, 106, 115,
      60, 69, 70, 79, 71, 80, 81, 90,
      72, 81, 82, 91, 83, 92, 93, 102,
      73, 82, 83, 92, 84, 93, 94, 103,
      85, 94, 95, 104, 96, 105, 106, 115,
      90, 99, 100, 109, 101, 110, 111, 120,
      102, 111, 112, 121, 113, 122, 123, 132,
      103, 112, 113, 122, 114, 123, 124, 133,
      115, 124, 125, 134, 126, 135, 136, 145
   };

   /// <summary>
   /// Adds one low-byte and one high-byte lookup per suit, eight lookups in all, so the score
   /// depends only on which cards are present and not on their order. Bit 15 of each suit is
   /// dropped by the 0x7f mask. An empty hand reads index 0 of both tables in every suit and scores
   /// 0.
   /// </summary>
   public static int Mixed(ulong x)
   {
      // split into the four 16 bit suits
      int suit0 = (int)(x & 0xffff);
      int suit1 = (int)((x >> 16) & 0xffff);
      int suit2 = (int)((x >> 32) & 0xffff);
      int suit3 = (int)((x >> 48) & 0xffff);

      return lowByteScore[suit0 & 0xff] + highByteScore[(suit0 >> 8) & 0x7f]
         + lowByteScore[suit1 & 0xff] + highByteScore[(suit1 >> 8) & 0x7f]
         + lowByteScore[suit2 & 0xff] + highByteScore[(suit2 >> 8) & 0x7f]
         + lowByteScore[suit3 & 0xff] + highByteScore[(suit3 >> 8) & 0x7f];
   }
}
