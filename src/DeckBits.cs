public struct DeckBits : System.Collections.Generic.IEnumerable<DeckBits> {
 private ulong series0, series1;

 // Treats jokers as phantom (same for each series)
 public DeckBits( CardCollection cards) {
  series1 = series0 = 0;
  foreach ( CardAI card in cards)
   Add( card);
 }

 // Create a representation of one card
 public DeckBits( CardAI card) : this( card.number, card.suit, card.isJoker, card.series) { }
 // Create a representation of one card
 public DeckBits( int number, int suit, bool isJoker, int series) {
  // Number 0 without the joker flag yields no bit at all.
  ulong bits = number == 0 ? (isJoker ? Algo.JokerBit : 0UL) : Algo.Bit( number, suit);
  // A specialized joker, flagged with a nonzero number, always goes to series1 whatever its
  // series; plain cards and number-0 jokers follow their series.
  if ( series == 0 && (isJoker == false || number == 0)) {
   series0 = bits;
   series1 = 0;
  }
  else {
   series0 = 0;
   series1 = bits;
  }
 }
 public DeckBits( DeckBits bits) : this( bits.series0, bits.series1) { }
 // Create a representation of a set of cards
 public DeckBits( ulong series0, ulong series1) {
  this.series0 = series0;
  this.series1 = series1;
 }
 // Works in O(1)
 public void RemoveNonSpecializedJokers() {
  series0 &= Algo.NonJokerBits;
  series1 &= Algo.NonJokerBits;
 }
 // Find the jokerless combination of the bits
 // Works in O(1)
 public DeckBits Jokerless( int number, int suit) {
  ulong bit = Algo.Bit( number, suit);
  // The result's series1 holds only this card's bit; the rest of series1 is dropped, unlike
  // Jokerlessless.
  return new DeckBits( series0 & ~bit, bit);
 }
 // Find the jokerlessless combination of the bits
 // Works in O(1)
 public DeckBits Jokerlessless( int number, int suit) {
  ulong bit = Algo.Bit( number, suit);
  return new DeckBits( series0 & ~bit, series1 | bit);
 }
 // Returns a new bits with the given card added
 // Works in O(1)
 public DeckBits With( int number, int suit) {
  ulong bit = Algo.Bit( number, suit);
  return new DeckBits( series0 | bit, series1);
 }
 // Works in O(1)
 public DeckBits Without( int number, int suit) {
  ulong bit = Algo.Bit( number, suit);
  return new DeckBits( series0 & ~bit, series1);
 }
 // Works in O(1)
 public DeckBits Without( DeckBits bits) {
  // Remove changes the struct in place, so the copy keeps this value unchanged.
  DeckBits copy = new DeckBits( this);
  copy.Remove( bits);
  return copy;
 }
 // Works in O(1)
 public void Add( CardAI card) {
  series0 |= card.CardBits.series0;
  series1 |= card.CardBits.series1;
 }
 // Works in O(1)
 public void Add( DeckBits bits) {
  series0 |= bits.series0;
  series1 |= bits.series1;
 }
 // Works in O(1)
 public void Add( int number, int suit, int series) {
  ulong bit = Algo.Bit( number, suit);
  if ( series == 0)
   series0 |= bit;
  else
   series1 |= bit;
 }
 // Works in O(1)
 public void Add( CardCollection cards) {
  series0 |= cards.CardBits.series0;
  series1 |= cards.CardBits.series1;
 }

 // Works in O(1)
 public void Remove( CardAI card) {
  series0 &= ~card.CardBits.series0;
  series1 &= ~card.CardBits.series1;
 }
 // Works in O(1)
 public void Remove( DeckBits bits) {
  series0 &= ~bits.series0;
  series1 &= ~bits.series1;
 }
 // Works in O(1)
 public void Remove( CardCollection cards) {
  series0 &= ~cards.CardBits.series0;
  series1 &= ~cards.CardBits.series1;
 }
 // Works in O(1)
 public int Jokers {
  // Counts only the joker bit of each series, 0 to 2; specialized jokers are plain card bits and
  // are not counted.
  get { return ((series0 & Algo.JokerBit) == 0 ? 0 : 1) + ((series1 & Algo.JokerBit) == 0 ? 0 : 1); }
 }
 // Works in O(1)
 public int JokerlessJokers {
  // In jokerless form series1 holds only jokers, so its bit count is the joker count.
  get { return PopCount.FewOnes( series1); }
 }
 // Works in O(1)
 public int Count {
  get { return PopCount.Mixed( series0) + PopCount.Mixed( series1); }
 }
 // Works in O(1)
 public bool hasFreeSpecializedJokers {
  get {
   int popCount0 = PopCount.Mixed( series0), popCount1 = PopCount.Mixed( series1);
   if ( popCount1 == 0 || popCount0 + popCount1 <= 3)
    return false;
   if ( this.IsPack)
    return true;
   long long0 = (long) series0, long1 = (long) series1;
   // x & -x keeps only the lowest set bit; the comparisons are signed, so bit 63 reads as
   // negative.
   return long1 > long0 || (long1 & -long1) < (long0 & -long0);
  }
 }

 // Sets all bits from series1 to series0 and clears series1. Remove extra jokers.
 public void Fold() {
  series0 |= series1;
  // The joker bit is removed; specialized jokers stay as plain cards.
  series0 &= ~Algo.JokerBit;
  series1 = 0;
 }

 // Allows jokerless accumulate == doubles; doubles of a folded bits with the same number.
 // Works in O(1)
 public bool FoldedContainsJokerless( DeckBits jokerless) {
  return (series0 & jokerless.series0) == jokerless.series0;
 }
 // Works in O(1)
 public bool Contains( DeckBits bits) {
  return (bits.series0 & ~series0) == 0 && (bits.series1 & ~series1) == 0;
 }
 // Works in O(1)
 public bool ContainsSome( DeckBits bits) {
  return (bits.series0 & series0) != 0 || (bits.series1 & series1) != 0;
 }
 // Interpret bits as a unsigned binary number and comparable
 public static int CompareTo( DeckBits a, DeckBits b) {
  return a.series1 == b.series1 ? a.series0.CompareTo( b.series0) : a.series1.CompareTo( b.series1);
 }
 public override bool Equals( object obj) {
  if ( obj == null || !(obj is DeckBits)) return false;
  DeckBits bits = (DeckBits) obj;
  return series0 == bits.series0 && series1 == bits.series1;
 }
 public override int GetHashCode() {
  // XOR of the four 32-bit halves; equal bits in both series cancel, so series0 == series1 hashes
  // to 0.
  return (int)(series0 & 0xffffffffUL) ^ (int)(series0 >> 32) ^ (int)(series1 & 0xffffffffUL) ^ (int)(series1 >> 32);
 }

 // Works in O(1)
 public void ToCard( out int number, out int suit) {
  Algo.BitToCard( series1 == 0 ? series0 : series1, out number, out suit);
 }
 // Works in O(1)
 public void ToCard( out int number, out int suit, out int series) {
  series = series1 == 0 ? 0 : 1;
  Algo.BitToCard( series1 == 0 ? series0 : series1, out number, out suit);
 }
 // Works in O(1)
 public int DeckNumber {
  get {
   int number, suit;
   Algo.BitToCard( series1 == 0 ? series0 : series1, out number, out suit);
   // For number 5 and suit 2 this gives 2 * 13 + 5 - 1 = 30; numbers 14 and up give 52, so results
   // run 0 to 52.
   return number < Algo.JokerNumber ? suit * 13 + number - 1 : 52;
  }
 }
 // Works in O(1)
 public static DeckBits FromDeckNumber( int deckNumber) {
  // 30 gives number 30 % 13 + 1 = 5 and suit 2; 52 maps to number 14 in series0.
  return deckNumber == 52 ? new DeckBits( Algo.JokerNumber, 0, false, 0) : new DeckBits( deckNumber % 13 + 1, deckNumber / 13, false, 0);
 }
 // Works in O(1)
 public static string DeckNumberToString( int deckNumber) {
  return deckNumber == 52 ? Algo.ToString( Algo.JokerNumber, 0, false) : Algo.ToString( deckNumber % 13 + 1, deckNumber / 13, false);
 }
 // All cards are considered to be first-series cards and jokers are phantom.
 public int JokerlessDeckNumber { get { return series1 == 0 ? DeckNumber : 52;} }

 public int Score {
  get { return HandScore.Mixed( series0) + HandScore.Mixed( series1); }
 }
 public int JokerlessScore {
  // Each joker counts a flat 30, e.g. two jokers add 60.
  get { return HandScore.Mixed( series0) + JokerlessJokers * HandScore.JokerScore; }
 }

 // Works in O(popcount( this))
 public int CalcJokerlessScoreForAccumulated( DeckBits accumulated) {
  // Packs three counts into one int: jokers times 64, plus 5 minus the shared cards times 8, plus
  // the card count. E.g. 1 joker, 2 shared, 4 cards gives 64 + 24 + 4 = 92. The fields stay apart
  // only while the card count is under 8 and shared cards number at most 5.
  return (JokerlessJokers << 6) + ((5 - PopCount.Mixed( series0 & accumulated.series1)) << 3) + PopCount.Mixed( series0);
 }

 // Works in O(1)
 public DeckBits Doubles() {
  return new DeckBits( series0 & series1, 0);
 }

 // Works in O(1)
 public bool ConflictingJokerless( DeckBits bits, DeckBits doubles, int remainingJokers) {
  ulong intersection = series0 & bits.series0;
  // && binds tighter than ||, so a joker shortage alone is a conflict.
  return intersection != 0 && (intersection & doubles.series0) != intersection || bits.JokerlessJokers > remainingJokers;
 }

 // Works in O(1)
 public bool ConflictingJokerless( DeckBits bits) {
  ulong intersection = series0 & bits.series0;
  return intersection != 0;
 }

 // Returns the accumulate containing all cards stored in both series, those that are stored in both are stored in the series 1.
 public DeckBits Accumulate() {
  // E.g. series0 {A, B} and series1 {B, C} give series0 {A, B, C} and series1 {B}.
  ulong doubles = series0 & series1;
  return new DeckBits( series0 | series1, doubles);
 }

 // Add another two-card into the accumulate given by this, works in O(1).
 public void AddAccumulate( int number, int suit) {
  // The first copy goes to series0, the second to series1; a third leaves no trace.
  ulong bit = number == 0 ? Algo.JokerBit : Algo.Bit( number, suit);
  if ((bit & series0) == 0)
   series0 |= bit;
  else
   series1 |= bit;
 }

 // Returns the accumulate containing all cards stored in this and bits, works in O(1).
 public DeckBits AccumulateJokerless( DeckBits bits) {
  int bitsJokers = bits.JokerlessJokers;
  ulong bitsSeries0 = bits.series0;
  // In jokerless form jokers are counted in series1; here one or more set the joker bit in
  // series0, and two set it in series1 as well.
  ulong newSeries1Joker = bitsJokers == 2 ? Algo.JokerBit : 0;
  if ( bitsJokers > 0)
   bitsSeries0 |= Algo.JokerBit;
  ulong doubles = series0 & bitsSeries0;
  return new DeckBits( series0 | bitsSeries0, series1 | doubles | newSeries1Joker);
 }

 // Returns the accumulate of Accumulate( jokerless) != jokers
 // Works in O(1)
 public DeckBits AccumulatedWithoutJokerless( DeckBits jokerless, int jokers) {
  ulong series0 = jokerless.series0;
  if ( jokers > 0)
   series0 |= Algo.JokerBit;
  ulong series1 = jokers == 2 ? Algo.JokerBit : 0;
  // Subtracts the accumulate of jokerless plus jokers per series, then rebuilds; a card doubled
  // here and present once in jokerless ends as one copy in series0.
  ulong tempSeries0 = this.series0 & ~series0;
  ulong tempSeries1 = this.series1 & ~series1;
  ulong tempSeries2 = tempSeries0 & tempSeries1;
  return new DeckBits( tempSeries0 | tempSeries1, tempSeries2);
 }

 // Move all jokers to jokerfull state
 public DeckBits JokerlessToJokerfull() {
  int jokers = JokerlessJokers;
  // series1 is replaced, so any bits it held besides the jokers are dropped.
  return new DeckBits( series0 | (jokers > 0 ? Algo.JokerBit : 0), jokers > 1 ? Algo.JokerBit : 0);
 }

 // Implement IEnumerable<DeckBits>, where each card is in its own DeckBits.
 public System.Collections.Generic.IEnumerator<DeckBits> GetEnumerator() { return new DeckBitsEnumerator( this); }
 System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return new DeckBitsEnumerator( this); }

 public DeckBits RemoveNext() {
  // x & (x - 1) clears the lowest set bit and the XOR isolates it, e.g. 0b0110 gives t = 0b0100
  // and x = 0b0010.
  ulong t0 = series0 & (series0 - 1);
  ulong t1 = series1 & (series1 - 1);
  ulong x0 = t0 ^ series0;
  ulong x1 = t1 ^ series1;
  // Only the lower of the two bits is taken and the other series is left as it was; on equal bits
  // series1 comes first, so cards come out in ascending bit order.
  if ( x0 != 0 && x1 != 0) {
   if ( x0 < x1) {
    x1 = 0;
    t1 = series1;
   }
   else {
    x0 = 0;
    t0 = series0;
   }
  }
  series0 = t0;
  series1 = t1;
  return new DeckBits( x0, x1);
 }

 // Return whether it has no bit
 public bool Empty { get { return series0 == 0 && series1 == 0; } }
 // Return whether all bits share at most one position within their bytes
 public bool IsPack {
  get {
   ulong bits = series0 | series1;
   // ORs the eight bytes onto one, then tests for at most one bit: 0x0101 reduces to 0x01 and
   // passes, 0x0102 to 0x03 and fails. Empty bits pass.
   int bitsReduce = (int)(bits & 0xffffffff) | (int)(bits >> 32);
   bitsReduce = (bitsReduce & 0xffff) | (bitsReduce >> 16);
   bitsReduce = (bitsReduce & 0xff) | (bitsReduce >> 8);
   return (bitsReduce & (bitsReduce - 1)) == 0;
  }
 }
 // For debuging purposes; Prints the bits
 // Works in O(1)
 public string ToHex() { return string.Format( "{0:x16} {1:x16}", series0, series1);}
 public string ToStringCardsJokerless() { return Algo.ToString( series0, series1, true); }
 public string ToStringJokerless() {
  ulong temp = 0x8000000000000000UL;
  char[] chars = new char[68];
  int index = 0;
  for ( int i=63;i>=0;i--) {
   // One digit per bit from 63 down: 0 none, 1 series0 only, 2 series1 only, 3 both; the space
   // after the last group is cut by the 67-character length.
   chars[index++] = (char)('0' + ((series0 & temp) == 0 ? 0 : 1) + ((series1 & temp) == 0 ? 0 : 2));
   if ( i % 16 == 0)
    chars[index++] = ' ';
   temp >>= 1;
  }
  return string.Format( "{0} ({1,3}) {2} = {3}", new string( chars, 0, 67), Score, ToStringCardsJokerless(), Algo.ToString( series0));
 }

 public override string ToString() { return Algo.ToString( series0, series1, false); }
 public static DeckBits Parse( string s) {
  if ( !string.IsNullOrEmpty( s)) {
   int number, suit, series;
   bool isJoker;
   if ( Algo.Parse( s, out number, out suit, out isJoker, out series))
    return new DeckBits( number, suit, isJoker, series);
  }
  return default(DeckBits);
 }
}

public class DeckBitsEnumerator : System.Collections.Generic.IEnumerator<DeckBits> {
 private DeckBits bits, current;

 public DeckBitsEnumerator( DeckBits bits) {
  // The struct is copied in, so enumerating leaves the source bits unchanged.
  this.bits = bits;
  this.current = new DeckBits();
 }

 public bool MoveNext() {
  current = bits.RemoveNext();
  // RemoveNext returns empty bits once nothing is left, which ends the loop.
  return !current.Empty;
 }

 public void Reset() { }
 void System.IDisposable.Dispose() { }

 public DeckBits Current { get { return current; } }
 object System.Collections.IEnumerator.Current { get { return this.Current; } }
}

public class DeckBitsList : System.Collections.Generic.List<DeckBits> {

 static System.Comparison<DeckBits> comparisonDeckBits = DeckBitsList.CompareScore;

 public DeckBits CardBits = new DeckBits();

 public DeckBitsList() { }
 public DeckBitsList( int capacity) : base( capacity) { }
 public DeckBitsList( DeckBitsList list) : base( list) { CardBits = list.CardBits; }

 public new void Add( DeckBits bits) {
  CardBits.Add( bits);
  base.Add( bits);
 }
 // Works in O(size)
 public void Add( System.Collections.Generic.ICollection<DeckBits> list) {
  foreach ( var deckBits in list)
   Add( deckBits);
 }
 public new void RemoveAt( int index) {
  CardBits.Remove( this[index]);
  base.RemoveAt( index);
 }
 public new bool Remove( DeckBits bits) {
  if ( base.Remove( bits)) {
   CardBits.Remove( bits);
   return true;
  }
  return false;
 }
 public bool RemoveJokerless( DeckBits bits) {
  // Tries the bits as stored, then their jokerfull form.
  return Remove( bits) || Remove( bits.JokerlessToJokerfull());
 }
 public new void Clear() {
  base.Clear();
  CardBits = new DeckBits();
 }
 public void SortByScore() {
  base.Sort( comparisonDeckBits);
 }
 public static int CompareScore( DeckBits x, DeckBits y) {
  return x.Score.CompareTo( y.Score);
 }
 public int CalcScore() {
  int score = 0;
  foreach ( DeckBits bits in this)
   score += bits.Score;
  return score;
 }
 public int CalcJokerlessScore() {
  int score = 0;
  foreach ( DeckBits bits in this)
   score += bits.JokerlessScore;
  return score;
 }
 public string ToStringCardsJokerless() {
  System.Text.StringBuilder strbldr = new System.Text.StringBuilder( 400);
  foreach ( DeckBits bits in this)
   strbldr.Append( ", ").Append( bits.ToStringCardsJokerless());
  return strbldr.Length == 0 ? string.Empty : strbldr.ToString( 2, strbldr.Length - 2);
 }
 public override string ToString() {
  System.Text.StringBuilder strbldr = new System.Text.StringBuilder( 400);
  foreach ( DeckBits bits in this)
   strbldr.Append( ", ").Append( bits.ToString());
  return strbldr.Length == 0 ? string.Empty : strbldr.ToString( 2, strbldr.Length - 2);
 }

 public static DeckBitsList Parse( string deckBitsListString) {
  DeckBitsList hand = null;
  // Null or empty text gives null, not an empty list.
  if ( !string.IsNullOrEmpty( deckBitsListString)) {
   hand = new DeckBitsList();
   // Groups split on ", " and cards on a single space; empty groups are skipped, but one
   // unparsable card makes the whole result null.
   string[] deckBitsStrings = deckBitsListString.Split( new string[] { ", "}, System.StringSplitOptions.None);
   for ( int i = 0; i < deckBitsStrings.Length; i++) {
    if ( string.IsNullOrEmpty( deckBitsStrings[i]))
     continue;
    DeckBits cur = new DeckBits();
    string[] cardStrs = deckBitsStrings[i].Split( new string[] { " "}, System.StringSplitOptions.None);
    for ( int j = 0; j < cardStrs.Length; j++) {
     CardAI ai = CardAI.Deserialize( cardStrs[j]);
     if ( ai == null)
      return null;
     cur.Add( ai);
    }
    hand.Add( cur);
   }
  }
  return hand;
 }
}
