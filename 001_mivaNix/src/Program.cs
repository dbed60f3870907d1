using System;
using System.Windows.Forms;

namespace mivaNix
{
    static class Program
    {
        /// <summary>
        /// FoodShop starts the plug-in as "mivaNix.exe CCCODE SHOPCODE COMPORT PARENT_HWND"; the
        /// form reads those arguments itself. InputTyping and PortPassForm reach this same instance.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(MainForm.GetInstance);
        }
    }
}
