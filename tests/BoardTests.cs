using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FenleTro.Tests
{
    /// <summary>
    /// Drives Board as MainForm joins it: a PictureBox given to Board, then InitTable, which
    /// draws the board and starts engine.exe. Each square is read back from the picture: 'W' for
    /// a white mark, 'B' for a black mark, '.' for an empty square.
    /// </summary>
    public class BoardTests : IDisposable
    {
        private class TestPicture : PictureBox
        {
            public void Drag(string from, string to)
            {
                Point start = Center(from), end = Center(to);
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, start.X, start.Y, 0));
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, (start.X + end.X) / 2, (start.Y + end.Y) / 2, 0));
                Image shown = Image;
                OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, end.X, end.Y, 0));
                // Each picture shown while dragging is disposed once another replaces it.
                Assert.Throws<ArgumentException>(() => shown.Width);
                shown = Image;
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, end.X, end.Y, 0));
                Assert.Throws<ArgumentException>(() => shown.Width);
            }
        }

        private readonly TestPicture picture = new TestPicture();
        private readonly Board board = new Board();

        static BoardTests()
        {
            // InitTable starts engine.exe from Application.StartupPath, which under dotnet test is
            // the test host's folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "engine.exe"),
                Path.Combine(Application.StartupPath, "engine.exe"), true);
        }

        public BoardTests()
        {
            board.Picture = picture;
            board.InitTable();
        }

        public void Dispose()
        {
            board.CloseProcess();
        }

        private static Point Center(string square)
        {
            return new Point((square[0] - 'a') * 50 + 25, (8 - (square[1] - '0')) * 50 + 25);
        }

        private char Mark(string square)
        {
            Point p = Center(square);
            Color c = ((Bitmap)picture.Image).GetPixel(p.X, p.Y);
            return c.R == 255 && c.G == 255 && c.B == 255 ? 'W' : c.R == 32 && c.G == 32 && c.B == 32 ? 'B' : '.';
        }

        /// <summary>Ranks 8 down to 1, files a to h.</summary>
        private string[] Ranks()
        {
            string[] ranks = new string[8];
            for (int rank = 8; rank >= 1; rank--)
                for (char file = 'a'; file <= 'h'; file++)
                    ranks[8 - rank] += Mark(file.ToString() + rank);
            return ranks;
        }

        // The player's drag, then the engine's answer: black's marks stand elsewhere after it.
        private void Play(string from, string to)
        {
            string before = string.Concat(Ranks()).Replace('W', '.');
            picture.Drag(from, to);
            Assert.NotEqual(before, string.Concat(Ranks()).Replace('W', '.'));
        }

        [Fact]
        public void InitTableDrawsTheStartingPosition()
        {
            Assert.Equal(new[] { "BBBBBBBB", "BBBBBBBB", "........", "........", "........", "........", "WWWWWWWW", "WWWWWWWW" }, Ranks());
            // a1's square, beside its piece, is the dark one.
            Assert.Equal(Color.FromArgb(181, 136, 99), ((Bitmap)picture.Image).GetPixel(4, 354));
            Assert.Equal(Color.FromArgb(240, 217, 181), ((Bitmap)picture.Image).GetPixel(54, 354));
        }

        [Fact]
        public void LegalDragsArePlayedAndAnswered()
        {
            Play("e2", "e4");

            Assert.Equal('W', Mark("e4"));
            Assert.Equal('.', Mark("e2"));
            Assert.Equal(16, string.Concat(Ranks()).Split('B').Length - 1);

            Play("d2", "d4");
        }

        [Fact]
        public void IllegalDragPutsThePieceBackAndTheNextMoveIsAnswered()
        {
            picture.Drag("e2", "e5");

            Assert.Equal('W', Mark("e2"));
            Assert.Equal('.', Mark("e5"));

            Play("e2", "e4");
        }

        [Fact]
        public void DropOnTheStartCellRestoresThePieceAndSendsNothing()
        {
            picture.Drag("g1", "g1");

            Assert.Equal('W', Mark("g1"));

            Play("g1", "f3");
        }

        [Fact]
        public void MovePieceCapturesAndIgnoresASameCellMove()
        {
            // Screen rows: row 7 on file e is e2, row 2 is e7.
            board.MovePiece("e7e2");
            Assert.Equal('W', Mark("e7"));
            Assert.Equal('.', Mark("e2"));

            board.MovePiece("a8a8");
            Assert.Equal('W', Mark("a1"));

            // Black castles long: the rook leaves a8 for d8 and e8 is left empty.
            board.MovePiece("e1c1");
            Assert.Equal(".BBB.BBB", Ranks()[0]);

            // En passant: f5 takes g5 on its way to g6.
            board.MovePiece("f7f4");
            board.MovePiece("g2g4");
            board.MovePiece("f4g3");
            Assert.Equal('W', Mark("g6"));
            Assert.Equal('.', Mark("g5"));

            // Promotion: the white pawn on h2 that reaches h8 becomes a queen.
            board.MovePiece("h7h1");
            MethodInfo getCell = typeof(Board).GetMethod("GetCell", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(Pieces.WQueen, ((BoardCell)getCell.Invoke(board, new object[] { 8, 1 })).Piece);
        }

        [Fact]
        public void CloseProcessEndsTheEngineOnce()
        {
            int id = (int)typeof(Board).GetField("processId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board);
            Process engine = Process.GetProcessById(id);

            board.CloseProcess();

            Assert.True(engine.WaitForExit(5000));
            board.CloseProcess();

            // With no engine left, a drop shows "Error!" and puts the piece back.
            Timer closer = new Timer { Interval = 200 };
            closer.Tick += (sender, e) => Application.OpenForms[Application.OpenForms.Count - 1].Close();
            closer.Start();
            picture.Drag("e2", "e4");
            closer.Dispose();
            Assert.Equal('W', Mark("e2"));
            Assert.Equal('.', Mark("e4"));
        }
    }
}
