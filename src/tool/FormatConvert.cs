/*
 * Turns bytes into hex text for log lines, two digits per byte from UtilParam.str_table.
 */
using System;
using System.Text;

namespace Usb_can.tool
{
    public class FormatConvert
    {
        /// <summary>
        /// The first len bytes as upper-case hex with no separators: {0x48, 0x3A} gives "483A".
        /// </summary>
        public static string ByteToHexStrTrim(byte[] data, int len)
        {
            StringBuilder sb = new StringBuilder(len * 2);
            for (int i = 0; i < len; i++)
            {
                sb.Append(UtilParam.str_table[data[i] >> 4]);
                sb.Append(UtilParam.str_table[data[i] & 0x0F]);
            }
            return sb.ToString();
        }
    }
}
