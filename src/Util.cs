/*
 * Static helpers and one class of global settings shared across the tool. Util formats local or
 * Unix time stamps, filters keystrokes in WinForms text boxes, sets single bits, reads big-endian
 * 32-bit values, splits strings into fixed-size pieces, busy-waits, and computes a bus bit rate
 * from timing segments. UtilParam holds mutable static fields that any part of the program reads
 * and writes: buffer sizes, frame lengths and marker bytes, rate and length tables, counters and
 * status flags. getTime and getTimeFile branch on UtilParam.time_format, so changing that field
 * changes every later time stamp. No field is guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;


namespace Usb_can
{
    class Util
    {
        /// <summary>
        /// 获取时间   毫秒/s
        /// </summary>
        /// <returns></returns>
        public static string getTime()
        {
            // With time_format 0 the result is local time, and its hour uses the 24-hour pattern
            // HH, so 03:05 and 15:05 stay apart. AddHours(0) leaves the value unchanged. Any other
            // time_format gives whole seconds since the Unix epoch.
            if (UtilParam.time_format == 0)
            {
                return DateTime.Now.AddHours(0).ToString("yyyy/MM/dd HH:mm:ss.fff");
            }
            else
            {
                int timeFlag = 0;
                // Subtracting from UtcNow keeps the epoch count independent of the local time
                // zone. Convert.ToInt64 rounds the fractional seconds to the nearest whole value
                // instead of cutting them off.
                TimeSpan ts = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
                if (timeFlag == 0)
                {
                    return System.Convert.ToInt64(ts.TotalSeconds).ToString();
                }
                else
                {
                    return System.Convert.ToInt64(ts.TotalMilliseconds).ToString();
                }
            }
        }

        public static long getTime_ms()
        {
            // Ticks are 100 ns units counted from year 1 in local time, so dividing by 10000 gives
            // milliseconds. Only the difference between two calls is meaningful, and a clock or
            // time-zone change between the calls shifts that difference.
            long dtNow = DateTime.Now.Ticks;
            return dtNow/10000;
        }

        /// <summary>
        /// 获取时间 年月日时分秒  文件名
        /// </summary>
        /// <returns></returns>
        public static string getTimeFile()
        {
            if (UtilParam.time_format == 0)
            {
                // HH is the 24-hour pattern, and the text has no slashes or colons, so it can go
                // into a file name. The millisecond digits separate names made within the same
                // second.
                return DateTime.Now.AddHours(0).ToString("yyyyMMdd HHmmssfff");
            }
            else
            {
                int timeFlag = 0;
                // This branch has one-second resolution, so two files stamped in the same second
                // get the same name.
                TimeSpan ts = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0));
                if (timeFlag == 0)
                {
                    return System.Convert.ToInt64(ts.TotalSeconds).ToString();
                }
                else
                {
                    return System.Convert.ToInt64(ts.TotalMilliseconds).ToString();
                }
            }
        }

        public static long DateTimeToTimestamp(DateTime datetime)
        {
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // SpecifyKind relabels the value as UTC without shifting it, so a local time is
            // counted as if it were already UTC. The cast drops fractional milliseconds. For
            // example, one and a half seconds after the epoch gives 1500.
            return (long)(DateTime.SpecifyKind(datetime, DateTimeKind.Utc) - startTime).TotalMilliseconds;
        }

        public static void Uint32_textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled swallows the key, so only digits and backspace (char 8) reach the
            // box.
            if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != 8)
            {
                e.Handled = true;
            }
        }
        public static void int32_textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Also lets '-' through, at any position and any number of times, so the text still
            // has to be parsed before use.
            if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != 8 && e.KeyChar != '-')
            {
                e.Handled = true;
            }
        }


        public static void textBox_hex_t_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Handled starts true for anything outside 0-9, a-f and A-F. The checks below then let
            // backspace, space, x and X through again, so input such as 0x1F 2A can be typed.
            e.Handled = (e.KeyChar < '0' || e.KeyChar > '9') && (e.KeyChar < 'a' || e.KeyChar > 'f') && (e.KeyChar < 'A' || e.KeyChar > 'F');
            if (e.KeyChar == 8)
            {
                e.Handled = false;
            }
            if (e.KeyChar == ' ')
            {
                e.Handled = false;
            }
            if (e.KeyChar == 'x')
            {
                e.Handled = false;
            }
            if (e.KeyChar == 'X')
            {
                e.Handled = false;
            }
        }
        public static bool IsHexString(string hexString)
        {
            // Needs one or more hex digits and nothing else. An empty string, spaces or an 0x
            // prefix give false, even though the key filters above allow those characters.
            return Regex.IsMatch(hexString, "^[0-9A-Fa-f]+$");
        }

        public static byte set_bit(byte data, int index, bool flag)
        {
            // Bits are counted from 1 (lowest) to 8 (highest). Any other index throws.
            if (index > 8 || index < 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            // Builds the mask: index 1 gives 1, and any higher index gives 2 shifted left index-2
            // times. Index 3 gives 4 and index 8 gives 128, the same as 1 << (index-1).
            int num = (index < 2) ?  index : ( 2 << (index - 2));
            if (!flag)
            {
                // The inverted mask has its high bits set, and the cast back to byte drops them.
                return (byte)(data & ~num);
            }
            return (byte)(data | num);
        }

        public static void textBox_hex_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same filter as textBox_hex_t_KeyPress except that space is rejected.
            e.Handled = (e.KeyChar < '0' || e.KeyChar > '9') && (e.KeyChar < 'a' || e.KeyChar > 'f') && (e.KeyChar < 'A' || e.KeyChar > 'F');
            if (e.KeyChar == 8)
            {
                e.Handled = false;
            }
            if (e.KeyChar == 'x')
            {
                e.Handled = false;
            }
            if (e.KeyChar == 'X')
            {
                e.Handled = false;
            }
        }


        public static int bytesToInt2(byte[] src, int offset = 0)
        {
            // Reads four bytes starting at offset, most significant first, so
            // {0x12,0x34,0x56,0x78} gives 0x12345678. A first byte of 0x80 or more gives a
            // negative int. If offset+3 is past the end of the array, it throws
            // IndexOutOfRangeException.
            return ((src[offset] & 0xFF) << 24)
                          | ((src[offset + 1] & 0xFF) << 16)
                          | ((src[offset + 2] & 0xFF) << 8)
                          | (src[offset + 3] & 0xFF);
        }

        public static int[] erjinzhi(double d)
        {
            int[] array = new int[32];
            int num = 0;
            // Collects the base-2 digits of the whole part of d, lowest first, by halving and
            // flooring. Zero or negative d leaves all 32 entries at 0.
            while (d > 0.0)
            {
                array[num] = (int)d % 2;
                d /= 2.0;
                d = Math.Floor(d);
                num++;
            }
            // Reversing moves the lowest digit to the last slot and leaves the zero padding in
            // front. For example, 5 ends as 29 zeros followed by 1, 0, 1.
            Array.Reverse(array);
            return array;
        }

        /// <summary>
        /// 置1
        /// </summary>
        /// <param name="value">要设置的数据</param>
        /// <param name="index">位标识 0-31</param>
        /// <param name="bitValue">true代表置1，false代表置0</param>
        /// <returns></returns>
        public static long SetBitValueU(long value, ushort index, bool bitValue)
        {
            // Accepts bit positions 0 to 31 only. Larger positions throw, and ushort rules out
            // negatives.
            if (index > 31)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // Value 0, index 3, true gives 8. Value 15, index 0, false gives 14.
            int bitIndex = (1 << index);
            if (!bitValue)
            {
                return value & ~bitIndex;//  &  取反    bitIndex 为0
            }
            return value | (uint)bitIndex;//   | bitIndex 位为1 
        }

        public static string[] SplitByLen(string str, int separatorCharNum)
        {
            // Null, empty, or text no longer than the piece length comes back as a one-element
            // array holding the input itself, including null.
            if (string.IsNullOrEmpty(str) || str.Length <= separatorCharNum)
            {
                return new string[] { str };
            }
            else
            {
                string str1 = str;
                List<string> strs = new List<string>();
                // The piece count is the length divided by the piece size, rounded up. For
                // example, 5 characters split by 2 gives 3 pieces: AB, CD and E.
                int num = Convert.ToInt32(Math.Ceiling(str.Length / (1.0 * separatorCharNum)));
                for (int i = 1; i <= num; i++)
                {
                    string str2 = str1.Substring(0, (str1.Length > separatorCharNum ? separatorCharNum : str1.Length));
                    strs.Add(str2);
                    if (str1.Length > separatorCharNum)
                    {
                        // Removes the piece just taken from the front. The last, shorter piece is
                        // taken whole, and the loop ends after num pieces.
                        str1 = str1.Substring(separatorCharNum, str1.Length - separatorCharNum);
                    }
                }
                return strs.ToArray();
            }
        }

        public static uint bytesTouInt2(byte[] src, int offset = 0)
        {
            // Same big-endian read as bytesToInt2, but the result is a uint, so a first byte of
            // 0x80 or more stays positive.
            return (uint)((src[offset] & 0xFF) << 24)
                          | (uint)((src[offset + 1] & 0xFF) << 16)
                          | (uint)((src[offset + 2] & 0xFF) << 8)
                          | (uint)(src[offset + 3] & 0xFF);
        }

        public static double delayUs(double time)
        {
           //计时开始
           Stopwatch stopwatch = new Stopwatch();
           stopwatch.Start();
           // Spins on the calling thread and keeps a CPU core busy until the elapsed milliseconds
           // reach time. If called on the UI thread, the window does not respond for the whole
           // wait.
           while(stopwatch.Elapsed.TotalMilliseconds<time) {}
           stopwatch.Stop();
           // Returns the measured duration, which is at least time and can be longer by however
           // long the thread waited to be scheduled.
           return stopwatch.Elapsed.TotalMilliseconds;
        }

        public static double get_baud(int brp,int sjw_i, int tseg1_i, int tseg2_i)
        {
            try
            {
                // Divides 60,000,000 by brp and by the sum of the three segment counts, then by
                // 1,000,000, and rounds to one decimal. For example, brp 3 with segments summing
                // to 40 gives 0.5. Double division by zero yields infinity rather than an
                // exception, so the catch does not turn a zero divisor into 0.
                return Math.Round(60 * 1000 * 1000f /(double)brp/ (double)(sjw_i + tseg1_i + tseg2_i)/ 1000000.0 , 1);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Every field is static and writable, so one assignment affects all readers program-wide. Code
    /// sharing a field across threads has to coordinate access itself.
    /// </summary>
    public class UtilParam
    {
        /// <summary>
        /// 串口升级
        /// </summary>
        public static int is_runing_upg = 0;


        public static int can0_recv_rate = 0;
        public static int can1_recv_rate = 0;

        public static int can0_send_rate = 0;
        public static int can1_send_rate = 0;

        public static ulong data_increment = 0;


        /// <summary>
        /// 程序升级导出的文件存放位置
        /// </summary>
        public static string export_folder_url = string.Empty;

        public static int USB_RECV_BUFF_MAX_LEN = 1024000; //USB 接收大小
        public static int USB_WRITE_BUFF_MAX_LEN = 1024000 * 3; //USB 发送大小

        public static int USB_BAUD = 6000000;
        /// <summary>
        /// Copied from USB_RECV_BUFF_MAX_LEN when the class is initialized. Static initializers run
        /// from top to bottom, so that value is already set here, but changing the buffer size
        /// later does not change this field.
        /// </summary>
        public static int USB_RECV_FRAME_MAX_LEN = USB_RECV_BUFF_MAX_LEN;
        public static int CFG_DATA_FRAME_LEN = 533;
        public static int CFG_DATA_FRAME_LEN_2 = 547;
        public static int CFG_CMD_BAUD_DECT_LEN = 19;
        public static int CFG_DATA_WRITE_LEN = 11;
        public static int HEART_FRAME_LEN = 17;
        public static int CAN_QUEUE_FRAM_LEN_MIN = 8;        
        public static byte CAN_QUEUE_FRAM_BRS_ID_E1_LEN = 6;
        public static int CAN_QUEUE_FRAM_LEN_MAX = 72;
        public static int USB_CDC_DATA_PACKET_SIZE = 128;
        /// <summary>
        /// Each flag occupies its own bit, so they can be combined with OR and tested with AND.
        /// </summary>
        public static byte CAN_FF_EXTENDED = 0x04;
        public static byte CAN_FT_REMOTE = 0x02;
        public static byte CAN_BRS_ENABLE = 0x01;
        public static int TIMER_OUT = 20;
        public static byte CFG_H1 = 0x49;//H
        public static byte CFG_H2 = 0x3B;//;
        public static byte CFG_E1 = 0x45;//E
        public static byte CFG_E2 = 0x2E;//.
        public static byte CFG_BAUD = 0x30;
        public static byte BAUD_DECT_FRAME_LEN = 19;

        public static char[] str_table = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        /// <summary>
        /// 软件基本信息
        /// </summary>
        public static string title_info =  @"ZALDETEC-USB-CANFD-Tool";

        /// <summary>
        /// 软件版本号
        /// </summary>
        public static string ver =  @"V1.0.8";

        /// <summary>
        /// 连接标识
        /// </summary>
        public static string title_con_info = "";

        /// <summary>
        /// 测试 收到的 协议内容 
        /// </summary>
        public static byte heart_recv_flag = 0x01;

        /// <summary>
        /// 接收时间
        /// </summary>
        public static int send_tm = 0;
        public static int send_tm_sj = 0;

        /// <summary>
        /// 当前 串口 号
        /// </summary>
        public static string cur_uart = "";

        /// <summary>
        /// 设置 最大数量
        /// </summary>
        public static int CFG_NUM = 1024;

        /// <summary>
        /// 过滤器 数量
        /// </summary>
        public static int FILTER_NUM = 14;

        /// <summary>
        /// 连接串口款息
        /// </summary>
        public static bool is_con_serial = false;
        /// <summary>
        /// 连接转串口款息
        /// </summary>
        public static bool is_con_zc_serial = false;
        /// <summary>
        /// 时间格式
        /// </summary>
        public static int time_format = 0;
        /// <summary>
        /// 语言  0 中文  1 英文
        /// </summary>
        public static string lang_user = "0";


        /// <summary>
        /// 仲裁速率表
        /// </summary>
        public static int[] arb_int = new int[] { 1000, 800, 500, 400, 250, 200, 125, 100, 50, 40, 25, 20, 15, 10, 5 };

        /// <summary>
        /// bit0 ~ bit7 对应的 掩码
        /// </summary>
        public static int[] bit_get = new int[] { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80 };

        /// <summary>
        /// 数据域 速率表
        /// </summary>
        public static int[] data_int = new int[] { 5000, 4000, 2000, 1000, 800, 500, 400, 250, 200, 125, 100, };

        /// <summary>
        /// The index is a CAN FD length code from 0 to 15 and the value is the payload byte count.
        /// Codes above 8 map to 12, 16, 20, 24, 32, 48 and 64, as the CAN FD standard defines.
        /// </summary>
        public static int[] canfd_lit = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 12, 16, 20,24,32, 48, 64 };

        public static int[] can_lit = new int[] { 0,1,2,3,4,5, 6, 7, 8};
        //标准帧
        public static byte CAN_QUEUE_FRAM_H1 = 0x5a;//H
        public static byte CAN_QUEUE_FRAM_E1 = 0xa5;//E

        /// <summary>
        /// DGV 界面刷新 的 数据 源 取前面的N条已经收到的数据进行呈现
        /// 数据过多界面显示不是很方便  实际场景应用也不多
        /// </summary>
        public static int dgv_show_num = 10000;

        /// <summary>
        /// 刷新模式  所有 BUF 内数据都
        /// </summary>
        public static int dgv_show_full_time = 300;

        #region 状态标识
        public static byte status_bus = 0x00;
        public static byte can0_bus_status = 0x00;
        public static byte can1_bus_status = 0x00;
        public static byte usb_bus_status = 0x00;
        public static int status_uart = 0x00;

        public static byte buf_status = 0;

        public static int send_pg_cnt = 3;
        #endregion

        /// <summary>
        /// 实时数据上传地址
        /// </summary>
        public static string real_time_addr = "";
        /// <summary>
        /// 是否 使用实时上传
        /// </summary>
        public static bool is_rtime_use = false;

        /// <summary>
        /// 报文错误计数
        /// </summary>
        public static int rev_err_cnt = 0;

        /// <summary>
        /// DGV 界面显示个数
        /// </summary>
        public static int show_row_size = 15;
        /// <summary>
        /// 界面渲染相关
        /// </summary>
        public static int show_win_size_h = 604;
        public static int show_win_size_w = 1300;

        #region 发送相关
        public static ulong SEND_CNT = 0;
        public static ulong SEND_CNT_TOTAL = 0;
        public static ulong SEND_CNT_SHOW = 0;
        public static ulong SEND_CNT_G_SHOW = 0;


        public static byte send_start = 0;
        public static ulong can_num_total = 0;
        public static ulong can_send_total = 0;

        public static byte send_group_start = 0;
        public static byte is_continue_send = 0;

        public static byte can_qty = 2;
        public static byte is_canfd = 1;
        public static byte can_baud_dect_flag = 0x00;
        public static byte can_baud_dect_recv_flag = 0x00;
        public static uint can_id_increment = 0;
        public static bool id_is_auto_increment = false;
        public static  bool data_is_auto_increment = false;
        public static int send_group_ele_qty = 0;
        public static byte send_group_enable_flag = 0;
        public static int SEND_GROUP_MAX = 64;

        #endregion


        public static bool COMBINE_ID_IS = false;
        public static bool PAUSE_SHOW_IS = false;

        public static byte can_status_show_en = 0x00;
        public static byte can0_recv_err_num = 0;
        public static byte can0_send_err_num = 0;
        public static byte can1_recv_err_num = 0;
        public static byte can1_send_err_num = 0;
        public static byte can_repeater_dir = 0;//转发方向 0 关闭 1 CAN0->CAN1 2 CAN1->CAN0 3 双向转发
        public static int usb_heart_counter = 0;
        public static byte usb_off_flag = 0;
        public static byte is_firing_can0 = 0;
        public static byte is_firing_can1 = 0;
        public static byte is_lcon_use = 1;
        public static byte is_lcon_use_old = 0;
        public static byte enable_flag_can0_old = 0;
        public static byte enable_flag_can1_old = 0;
        public static int send_dlc_old = 8;
        public static int send_dlc_group_old = 8;

        public static byte enable_flag_send_prio = 0;

        public static byte dgv_flag_ctr = 0;

        public static byte cfg_recv_data_flag = 0;
        public static byte[] cfg_recv_data = new byte[1024];
        public static int cfg_recv_data_len = 0;

        /// <summary>
        /// 串口升级
        /// </summary>
        public static int package_size = 128;

        public static int baud_upg = 115200;

        public static int hank_dtime =200;
        /// <summary>
        /// 是否 正在 升级
        /// </summary>
        public static int is_upging = 0;
    }
}
