using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using FenleTro.Properties;

namespace FenleTro
{
    /// <summary>
    /// Holds the 64 cells, draws them into one 400x400 bitmap, handles drag and drop, and talks to
    /// the engine over its redirected standard input and output. CoordX is the file 1..8 and CoordY
    /// the screen row 1..8 from the top; the engine's rank is 9 - CoordY.
    /// </summary>
    class Board
    {
        #region Fields
        /// <summary>
        /// Zero means no engine is running or it has already been killed; CloseProcess relies on
        /// this.
        /// </summary>
        private int processId = 0;
        // Whether the move is illegal
        private bool illegalMove = false;
        private Process AIprocess = new Process();
        // Current cell that is moving
        private BoardCell movingCell = new BoardCell();

        private PictureBox picture;
        // Whether if selecting a cell
        private bool dragging;
        // All cells shown in this board
        private List<BoardCell> cells = new List<BoardCell>();

        /// <summary>
        /// Settled board without the dragged piece; drags draw on clones so the floating piece
        /// never gets written into it.
        /// </summary>
        private Bitmap image;
        #endregion

        #region Properties

        public PictureBox Picture
        {
            get { return picture; }
            set { picture = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Helper for init table. Get a list of all cells information
        /// </summary>
        public void InitTable()
        {
            // Picture must be set first. Call once only: each call adds 64 more cells, attaches
            // the mouse handlers again and starts another engine. The bitmap size matches the 8 x
            // 50 pixel grid.
            image = new Bitmap(400, 400);

            for (int file = 1; file < 9; file++)
            {
                for (int row = 1; row < 9; row++)
                {
                    BoardCell tmpBoardCell = new BoardCell();
                    // row counts the screen rows from the top, so row 8 is rank 1 in engine terms.
                    tmpBoardCell.CoordX = (XCoordinates)file;
                    tmpBoardCell.CoordY = row;
                    tmpBoardCell.Piece = Pieces.None;

                    Pieces currentCellPiece = Pieces.None;
                    Squares currentCellSquare = Squares.WhiteSquare;

                    // Parity rule: a1 is file 1, row 8, sum 9, so it is a dark square.
                    if ((file + row) % 2 == 0)
                    {
                        currentCellSquare = Squares.WhiteSquare;
                    }
                    else
                    {
                        currentCellSquare = Squares.BlackSquare;
                    }

                    tmpBoardCell.Square = currentCellSquare;
                    // Init Pawn in each row.
                    if (row == 2)
                    {
                        tmpBoardCell.Piece = Pieces.BPawn;
                    }
                    if (row == 7)
                    {
                        tmpBoardCell.Piece = Pieces.WPawn;
                    }

                    // Init the black pieces
                    if (row == 1)
                    {
                        // row 1 is the top row, so black sits at the top and white at the bottom,
                        // each king on file e (5).
                        switch (file)
                        {
                            case 1:
                                {
                                    currentCellPiece = Pieces.BRook;
                                    break;
                                }
                            case 3:
                                {
                                    currentCellPiece = Pieces.BBishop;
                                    break;
                                }
                            case 2:
                                {
                                    currentCellPiece = Pieces.BKnight;
                                    break;
                                }
                            case 5:
                                {
                                    currentCellPiece = Pieces.BKing;
                                    break;
                                }
                            case 4:
                                {
                                    currentCellPiece = Pieces.BQueen;
                                    break;
                                }
                            case 7:
                                {
                                    currentCellPiece = Pieces.BKnight;
                                    break;
                                }
                            case 6:
                                {
                                    currentCellPiece = Pieces.BBishop;
                                    break;
                                }
                            case 8:
                                {
                                    currentCellPiece = Pieces.BRook;
                                    break;
                                }
                        }

                        tmpBoardCell.Piece = currentCellPiece;
                    }

                    // Init the white pieces
                    if (row == 8)
                    {
                        switch (file)
                        {
                            case 1:
                                {
                                    currentCellPiece = Pieces.WRook;
                                    break;
                                }
                            case 3:
                                {
                                    currentCellPiece = Pieces.WBishop;
                                    break;
                                }
                            case 2:
                                {
                                    currentCellPiece = Pieces.WKnight;
                                    break;
                                }
                            case 5:
                                {
                                    currentCellPiece = Pieces.WKing;
                                    break;
                                }
                            case 4:
                                {
                                    currentCellPiece = Pieces.WQueen;
                                    break;
                                }
                            case 7:
                                {
                                    currentCellPiece = Pieces.WKnight;
                                    break;
                                }
                            case 6:
                                {
                                    currentCellPiece = Pieces.WBishop;
                                    break;
                                }
                            case 8:
                                {
                                    currentCellPiece = Pieces.WRook;
                                    break;
                                }
                        }

                        tmpBoardCell.Piece = currentCellPiece;
                    }

                    cells.Add(tmpBoardCell);
                    // Draw the square & pieces
                    ApplyCell(tmpBoardCell);
                }
            }

            picture.Image = image;

            dragging = false;

            // Add mouse events to the board
            picture.MouseDown += new MouseEventHandler(Picture_MouseDown);
            picture.MouseMove += new MouseEventHandler(Picture_MouseMove);
            picture.MouseUp += new MouseEventHandler(Picture_MouseUp);

            ProcessStartInfo processInfo = new ProcessStartInfo();
            // engine.exe must sit beside the application's executable; Start throws if it is
            // missing.
            string aiProcessPath = System.IO.Path.Combine(Application.StartupPath, "engine.exe");
            processInfo.FileName = aiProcessPath;
            // Shell execute must be off for the standard streams to be redirected.
            processInfo.UseShellExecute = false;
            processInfo.CreateNoWindow = true;
            processInfo.RedirectStandardInput = true;
            processInfo.RedirectStandardOutput = true;
            AIprocess.StartInfo = processInfo;
            AIprocess.Start();
            // Kept so CloseProcess can find the engine by id when the form closes.
            processId = AIprocess.Id;
        }

        /// <summary>
        /// Close AI console
        /// </summary>
        public void CloseProcess()
        {
            if (processId != 0)
            {
                try
                {
                    // GetProcessById throws ArgumentException when the engine has already exited;
                    // that case is ignored and the id still reset, so a second call does nothing.
                    Process process = Process.GetProcessById(processId);
                    if (process != null)
                        process.Kill();
                }
                catch (ArgumentException)
                {
                }
                processId = 0;
            }
        }

        /// <summary>
        /// Get the name of the piece by an enum value
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private string GetPieceName(Pieces p)
        {
            // Returned names must match the bitmap resource names exactly, since ApplyCell loads
            // them by string. "None" tells ApplyCell to draw only the square.
            string name = "";

            switch (p)
            {
                case Pieces.WPawn:
                    {
                        name = "WPawn";
                        break;
                    }
                case Pieces.WRook:
                    {
                        name = "WRook";
                        break;
                    }
                case Pieces.WBishop:
                    {
                        name = "WBishop";
                        break;
                    }
                case Pieces.WKnight:
                    {
                        name = "WKnight";
                        break;
                    }
                case Pieces.WKing:
                    {
                        name = "WKing";
                        break;
                    }
                case Pieces.WQueen:
                    {
                        name = "WQueen";
                        break;
                    }
                case Pieces.BPawn:
                    {
                        name = "BPawn";
                        break;
                    }
                case Pieces.BRook:
                    {
                        name = "BRook";
                        break;
                    }
                case Pieces.BBishop:
                    {
                        name = "BBishop";
                        break;
                    }
                case Pieces.BKnight:
                    {
                        name = "BKnight";
                        break;
                    }
                case Pieces.BKing:
                    {
                        name = "BKing";
                        break;
                    }
                case Pieces.BQueen:
                    {
                        name = "BQueen";
                        break;
                    }
                case Pieces.None:
                    {
                        name = "None";
                        break;
                    }
            }

            return name;
        }

        /// <summary>
        /// Get the square name
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string GetSquareName(Squares s)
        {
            // Names must match the square bitmap resources.
            switch (s)
            {
                case Squares.WhiteSquare:
                    {
                        return "whitesquare";
                    }

                case Squares.BlackSquare:
                    {
                        return "blacksquare";
                    }
            }

            return "";
        }

        /// <summary>
        /// Applies the cell.
        /// </summary>
        /// <param name="cell">The cell.</param>
        private void ApplyCell(BoardCell cell)
        {
            // Board coordinate system starts at (0,0), user coordinates at (1,1).
            // Calculate placement naive way, will not work for other resolution.

            string squareName = GetSquareName(cell.Square);
            string pieceName = GetPieceName(cell.Piece);

            Graphics tempG = Graphics.FromImage(image);

            // Cells are 50 pixels apart and drawn 46 pixels wide at a 2-pixel inset. Example: file
            // e (5), row 8 gives the top-left corner at (202, 352).
            int tmpX = (int)cell.CoordX - 1;
            int tmpY = cell.CoordY - 1;

            // Square first, then the piece over it, so the piece stays visible. Each bitmap is
            // loaded anew, so it is disposed once drawn.
            using (Bitmap squareBitmap = (Bitmap)Resources.ResourceManager.GetObject(squareName))
                tempG.DrawImage(squareBitmap, tmpX * 50 + 2, tmpY * 50 + 2, 46, 46);
            if (pieceName != "None")
            {
                using (Bitmap pieceBitmap = (Bitmap)Resources.ResourceManager.GetObject(pieceName))
                    tempG.DrawImage(pieceBitmap, tmpX * 50 + 2, tmpY * 50 + 2, 46, 46);
            }
            tempG.Dispose();

            // Puts the base bitmap back on screen, replacing any clone shown while dragging.
            ShowImage(image);
        }

        /// <summary>
        /// Shows the given bitmap and disposes the drag clone it replaces; the base bitmap is kept.
        /// </summary>
        /// <param name="next">The bitmap to show.</param>
        private void ShowImage(Image next)
        {
            Image shown = picture.Image;
            picture.Image = next;
            if (shown != null && shown != image)
                shown.Dispose();
        }

        /// <summary>
        /// Get the x coordinate by a string
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private XCoordinates GetXCoordinate(string x)
        {
            // Any other text, including upper case, maps to a rather than failing.
            switch (x)
            {
                case "a":
                    return XCoordinates.a;
                case "b":
                    return XCoordinates.b;
                case "c":
                    return XCoordinates.c;
                case "d":
                    return XCoordinates.d;
                case "e":
                    return XCoordinates.e;
                case "f":
                    return XCoordinates.f;
                case "g":
                    return XCoordinates.g;
                case "h":
                    return XCoordinates.h;
                default:
                    return XCoordinates.a;
            }
        }

        /// <summary>
        /// Moves the piece.
        /// </summary>
        /// <param name="positions">The positions.</param>
        /// <exception cref="System.ArgumentNullException">positions</exception>
        public void MovePiece(string positions)
        {
            // Expects four characters: file letter, screen row, file letter, screen row, in board
            // rows rather than engine ranks. Shorter text throws from Substring and a non-digit
            // row throws from int.Parse.
            if (string.IsNullOrEmpty(positions)) throw new System.ArgumentNullException("positions");

            XCoordinates sqX = GetXCoordinate(positions.Substring(0, 1));
            int sqY = int.Parse(positions.Substring(1, 1));
            XCoordinates dsX = GetXCoordinate(positions.Substring(2, 1));
            int dsY = int.Parse(positions.Substring(3, 1));

            BoardCell source = GetCell((int)sqX, sqY);
            BoardCell dest = GetCell((int)dsX, dsY);

            // Same source and destination would copy the piece and then clear it, erasing it. A
            // destination piece is simply overwritten, which is how a capture shows.
            if (source != null && dest != null && source != dest)
            {
                // Castling: a king that goes two files takes the rook from that side's corner to
                // the cell it crossed.
                if ((source.Piece == Pieces.WKing || source.Piece == Pieces.BKing) && Math.Abs(dsX - sqX) == 2)
                    MovePiece((dsX > sqX ? "h" : "a") + sqY + (dsX > sqX ? "f" : "d") + sqY);

                // En passant: a pawn that moves across onto an empty cell takes the pawn beside it.
                if ((source.Piece == Pieces.WPawn || source.Piece == Pieces.BPawn) && sqX != dsX && dest.Piece == Pieces.None)
                {
                    BoardCell passed = GetCell((int)dsX, sqY);
                    passed.Piece = Pieces.None;
                    ApplyCell(passed);
                }

                dest.Piece = source.Piece;
                // Promotion: a pawn that reaches the far row becomes a queen.
                if (source.Piece == Pieces.WPawn && dsY == 1)
                    dest.Piece = Pieces.WQueen;
                if (source.Piece == Pieces.BPawn && dsY == 8)
                    dest.Piece = Pieces.BQueen;
                source.Piece = Pieces.None;
                ApplyCell(dest);
                ApplyCell(source);
            }
        }

        /// <summary>
        /// Pictures the mouse down.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void Picture_MouseDown(object sender, MouseEventArgs e)
        {
            // Maps pixels to 1-based cells: 0..49 is cell 1, 350..399 is cell 8.
            int x = e.X / 50 + 1;
            int y = e.Y / 50 + 1;

            if (x >= 0 && x <= 8 && y >= 0 && y <= 8)
            {
                movingCell = GetCell(x, y);

                if (movingCell.Piece != Pieces.None)
                {
                    dragging = true;
                    // The blank copy erases the piece from the base bitmap while movingCell keeps
                    // its Piece, so ApplyCell(movingCell) can later restore it.
                    BoardCell cell = new BoardCell();
                    cell.CoordX = movingCell.CoordX;
                    cell.CoordY = movingCell.CoordY;
                    cell.Square = movingCell.Square;
                    cell.Piece = Pieces.None;
                    ApplyCell(cell);
                    DrawPieceOnBoard(movingCell.Piece, e.X, e.Y);
                }
            }
        }

        /// <summary>
        /// Draws the piece on board.
        /// </summary>
        /// <param name="piece">The piece.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        private void DrawPieceOnBoard(Pieces piece, int x, int y)
        {
            // Drawn on a clone so each move repaints from the settled board instead of leaving a
            // trail.
            Bitmap tempImage = (Bitmap)image.Clone();
            Graphics g = Graphics.FromImage(tempImage);

            // Offset 20 puts the cursor near the middle of the 46-pixel piece.
            using (Bitmap pieceBitmap = (Bitmap)Resources.ResourceManager.GetObject(GetPieceName(piece)))
                g.DrawImage(pieceBitmap, x - 20, y - 20, 46, 46);
            g.Dispose();

            ShowImage(tempImage);
        }

        /// <summary>
        /// Pictures the mouse move.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void Picture_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                DrawPieceOnBoard(movingCell.Piece, e.X, e.Y);
            }
        }

        /// <summary>
        /// Pictures the mouse up.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void Picture_MouseUp(object sender, MouseEventArgs e)
        {
            string feedBack = "";

            if (dragging)
            {
                dragging = false;

                // Zero-based here; GetCell gets them plus one.
                int targetX = e.X / 50;
                int targetY = e.Y / 50;

                // Get current cell
                BoardCell targetCell = GetCell(targetX + 1, targetY + 1);

                // Dropping outside the board or on the starting cell falls to the else branch,
                // which restores the piece.
                if (movingCell != null && targetCell != null && movingCell != targetCell)
                {
                    StringBuilder sbMove = new StringBuilder();
                    // Appending the enum writes its name, the file letter. Ranks flip for the
                    // engine: screen row 7 on file e becomes e2, so a pawn push reads e2e4.
                    sbMove.Append(movingCell.CoordX);
                    sbMove.Append(9 - movingCell.CoordY);
                    sbMove.Append(targetCell.CoordX);
                    sbMove.Append(9 - targetCell.CoordY);

                    char[] processFeedBack = new char[12];

                    // Clear the message in the console window
                    if (!illegalMove)
                    {
                        // Discards engine output left from the previous accepted exchange; after a
                        // rejected move this read is skipped. Read blocks until some output
                        // arrives.
                        AIprocess.StandardOutput.Read(processFeedBack, 0, 10);
                    }

                    try
                    {
                        // Sent as e.g. "e2e4." and flushed so the engine sees it at once.
                        AIprocess.StandardInput.WriteLine(sbMove.ToString() + ".");
                        AIprocess.StandardInput.Flush();
                    }
                    catch (System.IO.IOException)
                    {
                        // The engine has exited: the read below finds no answer.
                    }

                    processFeedBack = new char[12];
                    int k = 0;
                    // Characters read so far; a read of none means the engine has exited.
                    int read = 0, count = 1;

                    // Feed back for move piece, read on after a reply that comes in pieces
                    while (processFeedBack[2] == 0 && count > 0)
                    {
                        if (k == 1000000)
                        {
                            MessageBox.Show("Error!");
                        }

                        count = AIprocess.StandardOutput.Read(processFeedBack, read, 12 - read);
                        read += count;
                        k++;
                    }

                    feedBack = new string(processFeedBack);

                    // A rejected move redraws the piece on its starting cell and makes the next
                    // move skip the discard read.
                    if (feedBack.Contains("Illegal Move"))
                    {
                        ApplyCell(movingCell);
                        illegalMove = true;
                    }
                    else
                    {
                        illegalMove = false;

                        try
                        {
                            // The reply's first four characters are taken as the engine move and
                            // flipped back to screen rows: e7e5 becomes e2e4, meaning screen row 2
                            // to row 4.
                            StringBuilder sbPosition = new StringBuilder();
                            sbPosition.Append(processFeedBack[0]);
                            sbPosition.Append(9 - int.Parse(processFeedBack[1].ToString()));
                            sbPosition.Append(processFeedBack[2]);
                            sbPosition.Append(9 - int.Parse(processFeedBack[3].ToString()));
                            feedBack = sbPosition.ToString();
                        }
                        catch
                        {
                            // On a reply that does not parse, or none from an engine that has
                            // exited, the board keeps the position from before the drag; neither
                            // move is drawn.
                            MessageBox.Show("Error!");
                            ApplyCell(movingCell);
                            return;
                        }

                        // Player's move in screen rows, no flip. It is applied before the reply so
                        // a reply that captures the just-moved piece lands on the updated board.
                        string pos = movingCell.CoordX + movingCell.CoordY.ToString() + targetCell.CoordX + targetCell.CoordY.ToString();
                        MovePiece(pos);
                        MovePiece(feedBack);
                    }
                }
                else
                {
                    ApplyCell(movingCell);
                }
            }
        }

        /// <summary>
        /// Gets the cell by location.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        private BoardCell GetCell(int x, int y)
        {
            // Linear search over the 64 cells; null for any coordinate outside 1..8, so callers
            // must check.
            foreach (BoardCell cell in cells)
            {
                if ((int)cell.CoordX == x && cell.CoordY == y)
                    return cell;
            }

            return null;
        }

        #endregion
    }

    /// <summary>
    /// Cell data that record all information a cell should display
    /// </summary>
    class BoardCell
    {
        #region Properties

        private Pieces piece;

        private XCoordinates coordX;

        private int coordY;

        private Squares square;

        public Squares Square
        {
            get { return square; }
            set { square = value; }
        }

        public int CoordY
        {
            get { return coordY; }
            set { coordY = value; }
        }

        public XCoordinates CoordX
        {
            get { return coordX; }
            set { coordX = value; }
        }

        public Pieces Piece
        {
            get { return piece; }
            set { piece = value; }
        }
        #endregion

    }
}
