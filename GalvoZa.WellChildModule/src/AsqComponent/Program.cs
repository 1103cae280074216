/*
 * Runs a DesktopWindow as the application's main form.
 */
using System;
using System.Windows.Forms;

namespace GalvoZa.WellChildModule.AsqComponent
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new DesktopWindow());
        }
    }
}
