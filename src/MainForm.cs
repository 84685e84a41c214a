/*
 * On load, hands the picture box to a Board and sets it up; on closing, stops the board's engine
 * process.
 */
using System;
using System.Windows.Forms;

namespace FenleTro
{
    public partial class MainForm : Form
    {
        private Board board = new Board();

        #region Constructors & Destructor

        public MainForm()
        {
            InitializeComponent();

        }

        #endregion

        private void MainForm_Load(object sender, EventArgs e)
        {
            // InitTable draws into Picture and hooks its mouse events, so set it first.
            board.Picture = PictureBoxBoard;
            board.InitTable();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            board.CloseProcess();
        }
    }
}
