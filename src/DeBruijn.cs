/// <summary>
/// Returns the 1-based index of the lowest set bit, or 0 for zero, for 32- and 64-bit values.
/// number &amp; (~number + 1) keeps only that bit, and multiplying by a constant and taking the top
/// bits indexes a lookup table.
/// </summary>
internal static class DeBruijn {
    private static int[] index32 = { 0, 1, 28, 2, 29, 14, 24, 3, 30, 22, 20, 15, 25, 17, 4, 8, 31, 27, 13, 23, 21, 19, 16, 7, 26, 12, 18, 6, 11, 5, 10, 9 };

    public static int ffsl(uint number) {
        return number == 0u ? 0 : 1 + index32[((number & ~number + 1u) * 0x077CB531u) >> 27];
    }

    private static int[] index64 = {
      63,  0, 58,  1, 59, 47, 53,  2,
      60, 39, 48, 27, 54, 33, 42,  3,
      61, 51, 37, 40, 49, 18, 28, 20,
      55, 30, 34, 11, 43, 14, 22,  4,
      62, 57, 46, 52, 38, 26, 32, 41,
      50, 36, 17, 19, 29, 10, 13, 21,
      56, 45, 25, 31, 35, 16,  9, 12,
      44, 24, 15,  8, 23,  7,  6,  5
    };

    public static int ffsl(ulong number) {
        return number == 0uL ? 0 : 1 + index64[((number & ~number + 1uL) * 0x07EDD5E59A4E28C2uL) >> 58];
    }
}
