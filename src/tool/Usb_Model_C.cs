/*
 * Lookup tables and result slots for the port scan. The arrays ending in _c are parallel: position
 * i ties pid_arr_c[i] to model_arr_c[i], to its channel count can_arr[i], and to canfd_arr[i],
 * which is 1 for CAN FD. vid_arr and pid_arr list the scans init_model runs, and model_sum_arr
 * counts the ports each scan found.
 */
using System;

namespace Usb_can.tool
{
    public class Usb_Model_C
    {
        public int[] model_sum_arr = new int[4];

        public Usb_Mode[] usb_mode_arr = new Usb_Mode[1];
        //订货号
        public String[] vid_arr = new String[] { "VID_3562"};
        public String[] pid_arr = new String[] { "PID_0100"};
        public String[] model_arr = new String[] { "USB-CANFD 双通道"};

        //订货号
        public String[] vid_arr_c = new String[] { "VID_3562", "VID_3562", "VID_3562", "VID_3562" };
        public String[] pid_arr_c = new String[] { "PID_0100", "PID_0101", "PID_0102", "PID_0103" };
        public String[] model_arr_c = new String[] { "USB-CANFD 双通道", "USB-CANFD 单通道", "USB-CAN 双通道", "USB-CAN 单通道" };
        public int[] can_arr = new int[] { 2, 1, 2, 1 };
        public int[] canfd_arr = new int[] { 1, 1, 0, 0 };
    }
}
