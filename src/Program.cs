using System;
using System.Windows.Forms;

namespace CyvoNo
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread()]
        static void Main()
        {
            // Okno_gl is the main window. The application runs until it closes.
            Application.Run(new Okno_gl());
        }
    }
}
