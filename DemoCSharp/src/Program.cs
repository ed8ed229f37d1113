/*
 * Runs a CardLow form for the printer named by the first command-line argument.
 */
using System;
using System.Windows.Forms;

namespace DemoCSharp
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new CardLow(args[0]));
        }
    }
}
