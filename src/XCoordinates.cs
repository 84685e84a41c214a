namespace FenleTro
{
    /// <summary>
    /// Define X Coordinates
    /// </summary>
    enum XCoordinates
    {
        /// <summary>
        /// Value is the file number 1..8; the name is the engine's file letter.
        /// </summary>
        a = 1,
        b = 2,
        c = 3,
        d = 4,
        e = 5,
        f = 6,
        g = 7,
        h = 8
    }
}
