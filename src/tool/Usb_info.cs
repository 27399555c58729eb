/*
 * Finds the adapter's serial ports through the SetupDi calls of HardWareLib and records them in
 * the static usb_model_c. init_model replaces that object and calls GetPortNameFromVidPid once per
 * entry of vid_arr, passing the entry's position as the result slot. The scan keeps only devices
 * of class Ports whose hardware id contains the vendor id. It takes the COM name from the end of
 * the friendly name and labels each port with the first model whose product id appears in the
 * hardware id. GetPortNameFromVidPid returns null on every path, so results are read from
 * usb_model_c afterwards.
 */
using System;

namespace Usb_can.tool
{
    public class Usb_info
    {
        /// <summary>
        /// The result of the last scan. init_model assigns a new object, so references taken before
        /// a rescan keep the old results.
        /// </summary>
        public static Usb_Model_C usb_model_c = new Usb_Model_C();

        private int[] usb_m = new int[4] { 0, 1, 2, 3 };

        public string GetPortNameFromVidPid(string vid, string pid, int cnt)
        {
            Guid class_guid = Guid.Empty;
            string enumerator = "USB"; //USB   HID

            try
            {
                // A handle of -1 means the device list could not be built. It is turned into an
                // exception and then into a null return by the catch below.
                IntPtr hDevInfo = HardWareLib.SetupDiGetClassDevs(ref class_guid, enumerator, IntPtr.Zero, 6u);
                if (hDevInfo.ToInt64() == -1)
                {
                    throw new Exception("没有该类设备");
                }

                HardWareLib.SP_DEVINFO_DATA devInfoData = default(HardWareLib.SP_DEVINFO_DATA);
                // cbSize has to be set before SetupDiEnumDeviceInfo will fill the structure.
                devInfoData.cbSize = 28;
                devInfoData.devInst = 0;
                devInfoData.classGuid = Guid.Empty;
                devInfoData.reserved = 0u;

                uint dev_index;
                // One builder is reused for every property read, so each read replaces the
                // previous text.
                System.Text.StringBuilder prop_buff = new System.Text.StringBuilder(1000);

                int ck_cnt = 0;
                usb_model_c.usb_mode_arr[cnt] = new Usb_Mode();

                string port_num_all = "";
                string dev_name_all = "";
                string port_name = "";
                bool is_model_found = false;
                string hard_id_str = "";

                // The loop ends when SetupDiEnumDeviceInfo returns false after the last device.
                for (dev_index = 0u; HardWareLib.SetupDiEnumDeviceInfo(hDevInfo, dev_index, devInfoData); dev_index++)
                {

                    HardWareLib.SetupDiGetDeviceRegistryProperty(hDevInfo, devInfoData, (uint)HardWareLib.SPDRP.CLASS, 0u, prop_buff, (uint)prop_buff.Capacity, IntPtr.Zero);
                    // Class names are compared in lower case, so only serial port devices go on.
                    if (prop_buff.ToString().ToLower() != "ports")
                    {
                        continue;
                    }

                    HardWareLib.SetupDiGetDeviceRegistryProperty(hDevInfo, devInfoData, (uint)HardWareLib.SPDRP.HARDWAREID, 0u, prop_buff, (uint)prop_buff.Capacity, IntPtr.Zero);
                    // The vendor id only has to appear somewhere in the hardware id, compared
                    // case-insensitively.
                    if (prop_buff.ToString().ToLower().Contains(vid.ToLower()))   //vid 
                    {
                        //这里获取字符串，然后解析，获取COM串口
                        hard_id_str = prop_buff.ToString().ToLower();

                        HardWareLib.SetupDiGetDeviceRegistryProperty(hDevInfo, devInfoData, (uint)HardWareLib.SPDRP.FRIENDLYNAME, 0u, prop_buff, (uint)prop_buff.Capacity, IntPtr.Zero);
                        string port_str = prop_buff.ToString();
                        //正则表达式去匹配括号里的()
                        string pattern_com = "\\(COM\\d{0,10}?\\)$"; //(COM7)
                        // Matches ( COM, digits and ) at the end of the friendly name. For
                        // example, USB Serial Device (COM7) yields (COM7), which the trim turns
                        // into COM7. A device without this ending is not counted.
                        if (System.Text.RegularExpressions.Regex.IsMatch(port_str, pattern_com, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                        {
                            // Each counted port creates a new entry, so after the loop the slot
                            // holds the entry from the last port. That is why the port and model
                            // names are collected in strings and copied in later.
                            usb_model_c.usb_mode_arr[cnt] = new Usb_Mode();
                            port_name = System.Text.RegularExpressions.Regex.Match(port_str, pattern_com, System.Text.RegularExpressions.RegexOptions.IgnoreCase).Value;

                            Console.WriteLine("portName>>>" + port_name + ">>" + ck_cnt);
                            port_name = port_name.Trim('(', ')');

                            usb_model_c.usb_mode_arr[cnt].vid = vid;
                            port_num_all += port_name + ",";

                            is_model_found = false;
                            // Takes the first product id found in the hardware id. Otherwise the
                            // port gets the fallback label for other devices.
                            for (int i = 0; i < usb_model_c.model_arr_c.Length; i++)
                            {
                                if (hard_id_str.Contains(usb_model_c.pid_arr_c[i].ToLower()))
                                {
                                    dev_name_all += usb_model_c.model_arr_c[i] + ",";
                                    is_model_found = true;
                                    break;
                                }
                            }
                            if (!is_model_found)
                            {
                                dev_name_all += "其他设备,";
                                
                            }
                            // model_sum_arr[cnt] counts every port found, even ones beyond the 64
                            // stored below.
                            usb_model_c.model_sum_arr[cnt]++;
                            ck_cnt++;
                        }
                    }
                }

                // Splits the comma-joined lists back apart. The trailing comma leaves an empty
                // last piece, which the ck_cnt bound never reaches.
                for (int i = 0; i < ck_cnt && i < 64; i++)
                {
                    usb_model_c.usb_mode_arr[cnt].usb_models[i] = new Usb_model_port();
                    usb_model_c.usb_mode_arr[cnt].usb_models[i].portName = port_num_all.Split(',')[i];
                    usb_model_c.usb_mode_arr[cnt].usb_models[i].devName = dev_name_all.Split(',')[i];
                }

                // Releases the device list once all properties have been read.
                HardWareLib.SetupDiDestroyDeviceInfoList(hDevInfo);

                return null;

            }
            catch (Exception ex)
            {
                // Any failure is swallowed and reported the same way as success, as null.
                return null;
            }
        }

        public void init_model()
        {
            usb_model_c = new Usb_Model_C();
            // Each vendor id is scanned into the usb_mode_arr slot with the same position.
            for (int i = 0; i < usb_model_c.vid_arr.Length; i++)
            {
                GetPortNameFromVidPid(usb_model_c.vid_arr[i], usb_model_c.pid_arr[i], i);

            }
        }
    }
}
