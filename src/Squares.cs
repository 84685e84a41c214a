namespace FenleTro
{
    /// <summary>
    /// Define Square Color
    /// </summary>
    enum Squares
    {
        /// <summary>
        /// InitTable picks by file plus row parity; an even sum is WhiteSquare.
        /// </summary>
        WhiteSquare = 1,
        BlackSquare = 2
    }
}
