public class PopCount
{
   public PopCount()
   {
   }
   
   const ulong m1  = 0x5555555555555555; //binary: 0101...
   const ulong m2  = 0x3333333333333333; //binary: 00110011..
   const ulong m4  = 0x0f0f0f0f0f0f0f0f; //binary:  4 zeros,  4 ones ...
   const ulong h01 = 0x0101010101010101; //the sum of 256 to the power of 0,1,2,3...
   
   /// <summary>
   /// Same result as Mixed, by shift-and-add instead of a multiply; the max count 64 fits in the
   /// 0x7f mask.
   /// </summary>
   static int Midex2 (ulong x)
   {
        x -= (x >> 1) & m1;             //put count of each 2 bits into those 2 bits
        x = (x & m2) + ((x >> 2) & m2); //put count of each 4 bits into those 4 bits 
        x = (x + (x >> 4)) & m4;        //put count of each 8 bits into those 8 bits 
        x += x >>  8;  //put count of each 16 bits into their lowest 8 bits
        x += x >> 16;  //put count of each 32 bits into their lowest 8 bits
        x += x >> 32;  //put count of each 64 bits into their lowest 8 bits
        return (int)(x & 0x7f);
   }
   
   public static int Mixed (ulong x)
   {
        x -= (x >> 1) & m1;             //put count of each 2 bits into those 2 bits
        x = (x & m2) + ((x >> 2) & m2); //put count of each 4 bits into those 4 bits 
        x = (x + (x >> 4)) & m4;        //put count of each 8 bits into those 8 bits 
        // Multiplying by h01 adds all byte counts into the top byte, e.g. 0xFF gives 8.
        return (int)((x * h01)>> 56);  //returns left 8 bits of x + (x<<8) + (x<<16) + (x<<24) + ... 
   }
   
   /// <summary>
   /// Loops once per set bit, so it is cheap when only a few bits are set.
   /// </summary>
   public static int FewOnes(ulong x) 
   {
      //if we use this one, we call it few (few 64 bit ones to count)
      int c = 0;
      while (x != 0) 
      {
        x &= x - 1; // & x - 1  removes there right most 1 bit
        c++;
      }
      return c;
   }
}
