/*
 * Static text shared by the user interface. type_1 and type_2 hold the Chinese labels for standard
 * and extended frames. The cal_tm fields start as empty strings.
 */
using System;

namespace Usb_can.lang
{
    class Lang_Param_Common
    {
        public static String cal_tm_01 = "";
        public static String cal_tm_02 = "";
        public static String cal_tm_03 = "";
        public static String cal_tm_04 = "";
        public static String cal_tm_05 = "";
        public static String cal_tm_06 = "";
        public static String cal_tm_07 = "";
        public static String cal_tm_08 = "";
        public static String cal_tm_09 = "";
        public static String cal_tm_10 = "";

        public static String type_1 = "标准帧";
        public static String type_2 = "扩展帧";

    }
}
