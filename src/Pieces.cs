/*
 * Lists each piece by colour and kind; None marks an empty cell, which draws no piece bitmap.
 */
namespace FenleTro
{
    enum Pieces
    {
        WPawn = 1,
        WRook = 2,
        WBishop = 3,
        WKnight = 4,
        WKing = 5,
        WQueen = 6,
        BPawn = 7,
        BRook = 8,
        BBishop = 9,
        BKnight = 10,
        BKing = 11,
        BQueen = 12,
        None = 13,
    }
}
