/*
 * Entry point: runs the firmware upgrade window.
 */
using System;
using System.Windows.Forms;

namespace Usb_can
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Upg_frm());
        }
    }
}
