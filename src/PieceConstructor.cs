/// <summary>
/// The number and colour constructor of Piece: the piece is the single bit at position
/// (color - 1) * 13 + (number - 1), the inverse of Piece.number and Piece.color. For example,
/// number 2, colour 2 gives bit 14.
/// </summary>
public partial struct Piece {
    public Piece(uint number, uint color) {
        itsBits = 1UL << (int)((color - 1u) * maxNumber + (number - 1u));
    }
}
