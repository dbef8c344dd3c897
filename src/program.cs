using HexaLines;
using System;
using System.Windows.Forms;

namespace HexaLines
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Opens the main window and runs its message loop until it closes.
            Application.Run(new Form1());
        }
    }
}
