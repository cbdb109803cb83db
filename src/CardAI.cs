/*
 * Models the cards of a two-series deck with jokers, and keeps collections of them sorted
 * alongside a DeckBits bit set. Each CardAI caches its own DeckBits. The static constructor builds
 * a 106-card template, which Deck copies. CardCollection's Add and Remove overloads update its
 * CardBits field, and every add re-sorts with CardAI.Compare. JokerlessCardComparer is an
 * alternative equality and order that takes series into account.
 */
using System.Collections.Generic;

public class CardAI {
 static int nextId;

 public int id;
 public int number; // 0 for a joker, 1 - 10 .. 13 for a card, 14 also for joker. Aces are 1.
 public int suit;   // Clover 0, pik 1, srdce 2, diamonds 3; jokers are 0
 public int series; // set number starting with 0
 public bool isJoker;
 public DeckBits CardBits;

 public CardAI( int number, int suit, bool isJoker, int series) {
  id = nextId++;
  this.number = number;
  this.suit = suit;
  this.series = series;
  this.isJoker = isJoker;
  // CardBits is computed only here and in JokerSpecific, so changing number or suit directly
  // leaves it stale.
  CardBits = new DeckBits( this);
 }

 static CardCollection deckTemplate;
 static CardAI() {
  deckTemplate = new CardCollection( 106);
  deckTemplate.Add( new CardAI( 0, 0, true, 0));
  deckTemplate.Add( new CardAI( 0, 0, true, 1));
  for ( int number=1;number<14;number++)
   for ( int suit=0;suit<4;suit++) {
    deckTemplate.Add( new CardAI( number, suit, false, 0));
    deckTemplate.Add( new CardAI( number, suit, false, 1));
   }
 }
 /// <summary>
 /// Each call builds a new list of the same CardAI objects, so changes to a card are visible
 /// through every deck.
 /// </summary>
 public static CardCollection Deck { get { return new CardCollection( deckTemplate);} }
 public void JokerSpecific( int number, int suit) {
  isJoker = true;
  this.number = number;
  this.suit = suit;
  CardBits = new DeckBits( this);
 }
 public void ResetJoker() { if ( isJoker) JokerSpecific( 0, 0);}
 public DeckBits JokerlessCardBits {
  get {
   // Jokers go to series 1 and real cards to series 0, whatever their own series.
   bool isSecond = IsJoker;
   return new DeckBits( number, suit, isSecond, isSecond ? 1 : 0);
  }
 }
 public override string ToString() { return Algo.ToString( number, suit, isJoker, series);}
 public bool IsJoker {
  get { return isJoker || number == Algo.JokerNumber || number == 0;}
  set { isJoker = value;}
 }

 public static int Compare( CardAI a, CardAI b) {
  if ( a != null && b != null) {
   bool aJoker = a.IsJoker, bJoker = b.IsJoker;
   if ( aJoker || bJoker)
    return aJoker && bJoker ? 0 : bJoker ? -1 : 1;
   // Non-jokers order by suit, then number; series is ignored.
   return a.suit == b.suit ? a.number.CompareTo( b.number) : a.suit.CompareTo( b.suit);
  }
  return a != null ? 1 : b != null ? -1 : 0;
 }
 public override bool Equals( object obj) {
  if ( obj == null || !(obj is CardAI)) return false;
  CardAI card = (CardAI) obj;
  // Any two jokers are equal, and series is ignored.
  return card.IsJoker && IsJoker || card.number == number && card.suit == suit;
 }
 /// <summary>
 /// Example: 5 of suit 2 gives 5 + 32 = 37.
 /// </summary>
 public override int GetHashCode() { return IsJoker ? 14 : number + (suit << 4);}

 public static int CompareJokerlessByNumber( CardAI a, CardAI b) {
  if ( a != null && b != null)
   return a.number == b.number ? a.suit.CompareTo( b.suit) : a.number.CompareTo( b.number);
  return a != null ? 1 : b != null ? -1 : 0;
 }

 // Return the deck number of the card, shifted by 53 for the second series
 public int GetDeckNumber() { return GetDeckBits().DeckNumber + series * 53; }
 // Return the deck number of the card, shifted by 53 for the second series, where jokers are both phantom jokers (52).
 public int GetDeckNumberWithoutPhantom() { return (IsJoker ? 52 : GetDeckBits().DeckNumber) + series * 53; }
 /// <summary>
 /// Only number 0 counts as a joker here, so a joker with an assigned number yields that card's
 /// bits in its own series.
 /// </summary>
 public DeckBits GetDeckBits() { return new DeckBits( number, suit, number == 0, series);}

 // Serialize to a string
 public string Serialize() { return Algo.ToString( number, suit, isJoker, series);}
 // Deserialize, return null if parsing not possible
 public static CardAI Deserialize( string s) {
  if ( !string.IsNullOrEmpty( s)) {
   int number, suit, series;
   bool isJoker;
   if ( Algo.Parse( s, out number, out suit, out isJoker, out series))
    return new CardAI( number, suit, isJoker, series);
  }
  return null;
 }
}

public class JokerlessCardComparer : IEqualityComparer<CardAI>, IComparer<CardAI> {

 public bool Equals( CardAI x, CardAI y) {
  if ( x == null || y == null) return x == null && y == null;
  // Series must match, and a joker equals any joker of the same series.
  return x.series == y.series && (x.IsJoker ? y.IsJoker : !y.IsJoker && x.number == y.number && x.suit == y.suit);
 }

 public int GetHashCode( CardAI x) {
  // Series lands at bit 6, so the 5 of suit 2 hashes to 37 in series 0 and 101 in series 1.
  return (x.IsJoker ? 14 : x.number + (x.suit << 4)) + (x.series << 6);
 }

 public int Compare( CardAI x, CardAI y) {
  if ( x == null || y == null)
   return x == null && y == null ? 0 : x == null ? -1 : 1;
  // Numbers outside 1–13 become 14 and sort after kings; a joker with an assigned number sorts as
  // that number.
  int xNumber = x.number >= 1 && x.number <= 13 ? x.number : 14;
  int yNumber = y.number >= 1 && y.number <= 13 ? y.number : 14;
  if ( xNumber == yNumber) {
   int xSuit = xNumber == 14 ? 0 : x.suit;
   int ySuit = yNumber == 14 ? 0 : y.suit;
   return xSuit < ySuit ? -1 : xSuit > ySuit ? 1 : x.series.CompareTo( y.series);
  }
  return xNumber < yNumber ? -1 : 1;
 }
}

public class CardCollection : List<CardAI> {

 // Card collection has always ordered cards.
 static System.Comparison<CardAI> comparisonCardAI = CardAI.Compare;

 public DeckBits CardBits = new DeckBits();

 public CardCollection() { }
 public CardCollection( int capacity) : base( capacity) { }
 public CardCollection( IEnumerable<CardAI> cards) {
  foreach ( var card in cards)
   Add( card);
 }

 // Works in O(size log size)
 public virtual new void Add( CardAI card) {
  CardBits.Add( card);
  AddToCollection( card);
  Sort( comparisonCardAI);
 }
 protected void AddToCollection( CardAI card) {
  base.Add( card);
 }
 // Works in O(size log size)
 public void Add( CardCollection cards) {
  CardBits.Add( cards);
  foreach ( var card in cards)
   AddToCollection( card);
  Sort( comparisonCardAI);
 }
 // Remove the same card object preserving the order
 public bool Remove( CardAI card) {
  // Matches by reference, so an equal but distinct card object is not removed.
  int i = Count;
  while ( --i >= 0 && (object) card != (object) this[i]);
  if ( i >= 0) {
   RemoveAt( i);
   CardBits.Remove( card);
   return true;
  }
  return false;
 }
 public new void RemoveAt( int index) {
  CardBits.Remove( this[index]);
  base.RemoveAt( index);
 }
 // Remove the cards equal to the given ones
 public void Remove( CardCollection cards) {
  CardBits.Remove( cards);
  // List.Remove matches by CardAI.Equals, so a given joker removes the first joker held, of either
  // series.
  foreach ( var card in cards)
   base.Remove( card);
 }
 private int IndexOf( int number, int suit, bool isJoker, int series) {
  int i = Count;
  while ( --i >= 0) {
   CardAI card = this[i];
   // Uses the isJoker field, not IsJoker, so a number-0 card without the flag does not match a
   // joker query.
   if ( card.number == number && card.suit == suit && card.series == series && card.isJoker == isJoker)
    break;
  }
  return i;
 }
 // Get a card by its values, null if nonexistent
 public CardAI GetCardAI( int number, int suit, bool isJoker, int series) {
  int i = IndexOf( number, suit, isJoker, series);
  return i >= 0 ? this[i] : null;
 }

 public void JokerSpecific( CardAI card, int number, int suit) {
  CardBits.Remove( card);
  card.JokerSpecific( number, suit);
  CardBits.Add( card);
 }

 public override int GetHashCode() { return ToString().GetHashCode(); }
 public override string ToString() {
  System.Text.StringBuilder strbldr = new System.Text.StringBuilder();
  foreach ( CardAI card in this)
   strbldr.Append( card.ToString()).Append( ' ');
  if ( Count > 0)
   strbldr.Remove( strbldr.Length - 1, 1);
  return strbldr.ToString();
 }
}
