/*
 * Static fields shared for debugging: one text field and two long length counters.
 */
using System;

namespace Usb_can.debug
{
    class Debug_util
    {

        public static String jump_pack = "";

        public static long rev_len = 0;
        public static long rev_rel_len = 0;
    }
}
