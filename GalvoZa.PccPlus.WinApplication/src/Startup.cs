/*
 * Entry point that runs the Windows Forms message loop for MainWindow on an STA thread.
 */
using System;
using System.Windows.Forms;
using GalvoZa.PccPlus.UI;
 
namespace GalvoZa.PccPlus.WinApplication
{
    public class Startup
    {
        [STAThread]
        static void Main()
        {
            // Blocks until MainWindow closes, which ends the program.
            Application.Run(new MainWindow());

        }
    }
}
