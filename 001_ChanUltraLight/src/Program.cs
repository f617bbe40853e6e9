using System;
using System.Windows.Forms;
using RalnoVan.View;

namespace ChanUltraLight
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The resource service must be ready before any view asks it for text or images.
            ResourceService.Initialize();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
