/*
 * Runs a serial-port firmware upgrade from one form. The upgrade button handler saves the port
 * settings, loads the binary and starts a worker thread, send_upg_data, that walks a step state
 * machine: a handshake retried across baud rates, a switch to the chosen upgrade baud, numbered
 * data packets, a padded last packet, a sum check and a final status command. Every frame goes
 * through Send_Data, which writes the frame and then polls recv_flag. A second thread,
 * Thread_usb_recv, copies replies into back_data and raises recv_flag only when the reply's
 * command byte matches step. The two threads share step, firm_cur_num, recv_flag and back_data,
 * and both end when UtilParam.is_upging drops to 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using Usb_can.tool;

namespace Usb_can
{
    public class Upg_frm : Form
    {
        /// <summary>
        /// Baud rate that con_ser applies to the port; it is changed by the handshake search and by
        /// the switch to the upgrade baud.
        /// </summary>
        int bord_seri = 0;
        /// <summary>
        /// Copies of the parity, data-bit and stop-bit combo texts, taken when an upgrade starts,
        /// so con_ser can run on the worker thread without reading the controls.
        /// </summary>
        string cm_p_set_t = "";
        string cm_databit_set_t = "";
        string cm_stopbit_set_t = "";
        /// <summary>
        /// baud_list holds the baud rates the handshake tries, indexed from the end downward;
        /// baud_list_all keeps the full list so baud_list can be refilled after it was cut to one
        /// fixed rate.
        /// </summary>
        IList<String> baud_list = new List<String>();
        IList<String> baud_list_all = new List<String>();

        /// <summary>
        /// Index into baud_list of the rate being tried; -1 means no upgrade has started yet, so
        /// the first click starts at the last (highest) entry.
        /// </summary>
        int count_baud = -1;
        /// <summary>
        /// init_t and send_work are only read by check_timeout2.
        /// </summary>
        long init_t = 0;
        Thread check_send_timeout2;
        int send_work = 0;
        /// <summary>
        /// Whole firmware file as read from disk; packets are sliced from it by firm_cur_num *
        /// package_size.
        /// </summary>
        byte[] binchar = null;
        int recv_len = 0;
        /// <summary>
        /// Reply flag shared by the two threads: senders clear it before each write, and only the
        /// receive thread sets it to 1, after a reply that matches the current step.
        /// </summary>
        byte recv_flag = 0;
        /// <summary>
        /// Bytes of the last reply read by the receive thread; the sum check and read_dev_info read
        /// fixed offsets from it.
        /// </summary>
        byte[] back_data = new byte[60];
        SerialPort serial_ = new SerialPort();

        /// <summary>
        /// Single outgoing buffer reused by every step; it starts at 1024 bytes, and send_upg_data
        /// enlarges it when a data frame, package_size + 9 bytes, needs more.
        /// </summary>
        byte[] send_data = new byte[1024];

        /// <summary>
        /// Worker thread running send_upg_data; it is aborted and replaced each time an upgrade
        /// starts.
        /// </summary>
        Thread send_d;
        int zc_t = 0;
        int ser_con = 0;
        int check_usb = 0;
        public Upg_frm()
        {
            InitializeComponent();
            try
            {
                // Fills the port list from the ports Windows reports and selects the first, so the
                // saved "serialport" value applied later can override it.
                string[] comlist = SerialPort.GetPortNames();
                foreach (var item in comlist)
                {
                    cm_serialport.Items.Add(item);
                }
                if (comlist.Length != 0)
                {
                    cm_serialport.SelectedIndex = 0;
                }
                string file_p = "C:\\dalvavik\\can_usb_upg_uart_set.txt";

                // Creates the folder and an empty settings file on first run, so the reader below
                // always has a file to open.
                if (!Directory.Exists("C:\\dalvavik\\"))
                {
                    Directory.CreateDirectory("C:\\dalvavik\\");
                }

                if (!File.Exists(file_p))
                {
                    FileStream filestream = new FileStream(file_p, FileMode.Create, FileAccess.Write);
                    filestream.Flush();
                    filestream.Close();
                }
                string line = "";
                string read_line;
                Dictionary<string, string> config_dic = new Dictionary<string, string>();
                try
                {
                    //文件流信息
                    using (StreamReader sr = new StreamReader(file_p, Encoding.UTF8))
                    {
                        // Each line is split at its first colon into key and value, so later
                        // colons stay in the value: "can_upg_file_url:C:\fw\a.bin" gives the key
                        // "can_upg_file_url" and the value "C:\fw\a.bin". A line without a colon,
                        // or a repeated key, throws and ends the read; the entries added so far
                        // are kept, and the reader is closed either way.
                        while ((read_line = sr.ReadLine()) != null)
                        {
                            line = read_line;
                            config_dic.Add(line.Substring(0, line.IndexOf(":")), line.Substring(line.IndexOf(":") + 1, line.Length - line.IndexOf(":") - 1));
                        }
                        sr.Close();
                    }
                }
                catch (Exception)
                {
                }

                // line holds the last line read, so an empty settings file leaves it empty and
                // every control keeps its designer default.
                if (!line.Equals(""))
                {
                    config_dic.TryGetValue("can_upg_file_url", out string value);
                    txt_file.Text = value ?? "";

                    config_dic.TryGetValue("package_size", out value);
                    if (value != null)
                        txt_page_size.Text = value;

                    config_dic.TryGetValue("baud_upg", out value);
                    if (value != null)
                        txt_baudupg.Text = value;

                    config_dic.TryGetValue("fix_baud", out value);
                    if (value != null)
                    {
                        // The value was written from bool.ToString, so only the exact text "True"
                        // checks the box.
                        if (value.Equals("True"))
                        {
                            cb_fix_baud.Checked = true;
                        }
                        else
                        {
                            cb_fix_baud.Checked = false;
                        }
                    }
                    config_dic.TryGetValue("hank_dtime", out value);
                    if (value != null)
                        txt_hank_dtime.Text = value;

                    config_dic.TryGetValue("serialport", out value);
                    if (value != null)
                        cm_serialport.Text = value;

                }

                // step is set to 0xFF here so the worker loop idles until an upgrade sets a real
                // step.
                scan_dev();
                UtilParam.is_runing_upg = 0;
                step = 0xFF;
                // Rates are listed in ascending order, and the search in send_upg_data starts at
                // the end, so the fastest rate is tried first.
                baud_list.Add("1200");
                baud_list.Add("2400");
                baud_list.Add("4800");
                baud_list.Add("9600");
                baud_list.Add("14400");
                baud_list.Add("19200");
                baud_list.Add("38400");
                baud_list.Add("56000");
                baud_list.Add("57600");
                baud_list.Add("115200");
                baud_list.Add("128000");
                baud_list.Add("230400");
                baud_list.Add("256000");
                baud_list.Add("460800");
                baud_list.Add("512000");
                baud_list.Add("921600");
                baud_list.Add("1024000");
                // baud_list_all is a separate copy, so it still has every rate after btn_upg_Click
                // replaces baud_list with a one-entry list.
                foreach (var item in baud_list)
                {
                    baud_list_all.Add(item);
                }

            }
            catch (Exception er)
            {
                // Any exception in the constructor lands here and skips the remaining steps; if it
                // comes before the rate list is filled, baud_list and baud_list_all stay empty.
                lb_upg_statu.Text = "加载配置异常" + er.Message;
                lb_upg_statu.ForeColor = Color.Red;
            }
        }
        /// <summary>
        /// Writes the 6-byte frame 'H' ':' 'f' 'w' 'E' '.' and returns 1 if the port was open and
        /// the write did not throw, otherwise 0. It does not wait for a reply.
        /// </summary>
        public byte sendPwdSet()
        {
            try
            {
                int send_len = 0;
                byte[] write_buf = new byte[6];
                write_buf[send_len++] = ((byte)'H');
                write_buf[send_len++] = ((byte)':');
                write_buf[send_len++] = ((byte)'f');
                write_buf[send_len++] = ((byte)'w');
                write_buf[send_len++] = ((byte)'E');
                write_buf[send_len++] = ((byte)'.');
                if (serial_.IsOpen)
                {
                    serial_.Write(write_buf, 0, write_buf.Length);
                    string str_send = FormatConvert.ByteToHexStrTrim(write_buf, write_buf.Length);
                    Console.WriteLine("加密信息：" + str_send);
                    return 1;
                }

            }
            catch (Exception er)
            {

            }
            return 0;
        }
        /// <summary>
        /// Sends a 22-byte query framed as 'I' ';' '@' 'R' ... 'E' '.' with zeros in between, and
        /// waits for the receive thread to set recv_flag. It returns 0 on timeout or error, 2 when
        /// reply byte 16 is 0x56, and 1 for any other reply. With is_close 0 the port is closed and
        /// reopened first.
        /// </summary>
        public byte read_dev_info(int is_close)
        {
            try
            {
                int send_len = 0;
                byte[] data_buff = new byte[22];
                data_buff[send_len++] = ((byte)'I');
                data_buff[send_len++] = ((byte)';');
                data_buff[send_len++] = ((byte)'@');
                data_buff[send_len++] = ((byte)'R');
                data_buff[data_buff.Length - 2] = ((byte)'E');
                data_buff[data_buff.Length - 1] = ((byte)'.');
                if (is_close == 0)
                {
                    close_serial();
                    serial_.Open();
                }
                // The wait is bounded at 200 passes of Thread.Sleep(1); the real time is at least
                // that and depends on the system timer.
                if (serial_.IsOpen)
                {
                    recv_flag = 0;
                    serial_.Write(data_buff, 0, data_buff.Length);

                    int n_cnt = 0;
                    while (true)
                    {
                        if (recv_flag == 1)
                        {
                            break;
                        }
                        n_cnt++;
                        if (n_cnt >= 200)
                        {
                            return 0;
                        }
                        Thread.Sleep(1);
                    }

                    if (back_data[16] != 0x56)
                    {
                        //APP模式
                        return 0x01;
                    }
                    else
                    {
                        //BOOT模式
                        return 0x02;
                    }
                }
            }
            catch (Exception er)
            {
                Console.WriteLine("异常了+" + er.Message);
                return 0;
            }
            return 0;
        }
        /// <summary>
        /// Lists devices found by Usb_info in cmb_dev_index as "index port device" strings. Only
        /// entry 0 of usb_mode_arr is listed, and only when at least one model has a count above
        /// zero.
        /// </summary>
        public void scan_dev()
        {
            Usb_info usb_info = new Usb_info();
            usb_info.init_model();

            IList<String> model_list = new List<String>();
            for (int i = 0; i < Usb_info.usb_model_c.model_sum_arr.Length; i++)
            {

                if (Usb_info.usb_model_c.model_sum_arr[i] > 0)
                {
                    model_list.Add(Usb_info.usb_model_c.model_arr[i]);
                }

            }
            if (model_list.Count > 0)
            {
                IList<String> port_list = new List<String>();

                // The loop bound is model_sum_arr[0], so a model found at another index adds
                // nothing to this list.
                for (int i = 0; i < Usb_info.usb_model_c.model_sum_arr[0]; i++)
                {
                    port_list.Add(i + " " + Usb_info.usb_model_c.usb_mode_arr[0].usb_models[i].portName + " " + Usb_info.usb_model_c.usb_mode_arr[0].usb_models[i].devName);
                }
                cmb_dev_index.DataSource = port_list;
            }
            else
            {
                cmb_dev_index.Text = "";
            }
        }

        /// <summary>
        /// 配置串口参数连接
        /// </summary>
        public void con_ser()
        {
            // Applies the snapshot settings to serial_ and opens it. A parity or stop-bit text
            // that matches none of the cases leaves that property at its previous value. It is
            // called from the UI thread and, through Send_Data, from the worker thread; that is
            // why the failure message goes through Invoke.
            if (serial_.IsOpen)
            {
                serial_.Close();
            }
            try
            {
                serial_.PortName = UtilParam.cur_uart;
                serial_.BaudRate = bord_seri;
                //设置检验位
                if (cm_p_set_t.Equals("NONE"))
                {
                    serial_.Parity = Parity.None;
                }
                else if (cm_p_set_t.Equals("ODD"))
                {
                    serial_.Parity = Parity.Odd;
                }
                else if (cm_p_set_t.Equals("EVEN"))
                {
                    serial_.Parity = Parity.Even;
                }
                //设置数据
                serial_.DataBits = int.Parse(cm_databit_set_t);
                //设置停止位;
                if (cm_stopbit_set_t.Equals("1"))
                {
                    serial_.StopBits = StopBits.One;
                }
                else if (cm_stopbit_set_t.Equals("1.5"))
                {
                    serial_.StopBits = StopBits.OnePointFive;
                }
                else if (cm_stopbit_set_t.Equals("2"))
                {
                    serial_.StopBits = StopBits.Two;
                }
                // Read and write timeouts are in milliseconds; a blocked Write throws after 400
                // ms, and the worker loop's catch then closes the port.
                serial_.ReadTimeout = 200;
                serial_.WriteTimeout = 400;
                // The receive thread is restarted on every connect so that exactly one reader
                // polls the current serial_. It exits at once unless UtilParam.is_upging is
                // already 1.
                if (rev_by_my != null && rev_by_my.IsAlive)
                {
                    rev_by_my.Abort();

                }
                rev_by_my = new Thread(Thread_usb_recv);
                rev_by_my.Start();
                ser_con = 0;
                serial_.Open();
            }
            catch (Exception er)
            {

                this.Invoke(new Action(() =>
                {
                    lb_upg_statu.Text = "正在连接设备...";
                    lb_upg_statu.ForeColor = Color.Green;
                }));
            }
        }
        /// <summary>
        /// 串口收线程
        /// </summary>
        int usb_recv_len = 0;
        byte[] usb_recv_frame = new byte[UtilParam.USB_RECV_FRAME_MAX_LEN];
        /// <summary>
        /// Polls the port instead of using events. It acts only when at least 23 bytes are waiting,
        /// then reads them all at once. The reply counts only if byte 3 equals step, which works
        /// because each command frame carries its step value as the command byte (25 is 0x19, 26 is
        /// 0x1A, and so on). A non-matching reply is dropped and recv_flag is left at 0, so
        /// Send_Data keeps waiting or times out.
        /// </summary>
        public void Thread_usb_recv()
        {
            while (true)
            {
                if (UtilParam.is_upging == 0)
                {
                    break;
                }
                try
                {

                    if (serial_ != null && serial_.IsOpen)
                    {
                        usb_recv_len = serial_.BytesToRead;
                        // The 23-byte minimum equals a command-frame reply, so shorter bursts stay
                        // in the driver buffer until more bytes arrive.
                        if (usb_recv_len > 0 && usb_recv_len >= 23)
                        {
                            byte[] buff = new byte[usb_recv_len];
                            serial_.Read(buff, 0, usb_recv_len);
                            // back_data holds 60 bytes, so a read of more than 60 bytes throws
                            // here; the empty catch then drops the whole read.
                            for (int i = 0; i < usb_recv_len; i++)
                            {
                                back_data[i] = buff[i];

                            }
                            // During the handshake, the pattern 'h' ':' 'Z' 0x19 anywhere in the
                            // read marks is_upg_m. The UPDATE step needs it before it moves on, so
                            // a reply that only echoes the command byte is not enough.
                            if (step == STEP_CFG_A_UPDATE)
                            {
                                for (int i = 0; i < usb_recv_len - 3; i++)
                                {
                                    if (buff[i] == 'h' && buff[i + 1] == ':' && buff[i + 2] == 'Z' && buff[i + 3] == STEP_CFG_A_UPDATE)
                                    {
                                        is_upg_m = true;
                                        break;
                                    }
                                }
                            }

                            if (buff[3] != step)
                            {
                                recv_len = usb_recv_len;
                                recv_flag = 0;
                                continue;
                            }

                            // A data packet reply must carry the next packet number,
                            // little-endian, in bytes 4 and 5. For example, after packet 5 is
                            // sent, the reply needs buff[4] = 6 and buff[5] = 0. A reply with
                            // another number is treated as no reply.
                            if (step == STEP_CFG_A_CMD_FIRMWARE)
                            {
                                if (buff[4] != ((byte)(firm_cur_num + 1)) || buff[5] != ((byte)((firm_cur_num + 1) >> 8)))
                                {
                                    recv_len = usb_recv_len;
                                    recv_flag = 0;
                                    continue;
                                }
                            }

                            // recv_len records the size of the accepted read; recv_flag = 1
                            // releases the sender that is polling in Send_Data or read_dev_info.
                            recv_len = usb_recv_len;
                            recv_flag = 1;


                        }

                    }
                }
                catch (Exception er)
                {

                }
            }
        }

        /// <summary>
        /// 串口事件处理线程
        /// </summary>
        ///  
        int send_step_cur = 0;
        int send_con_cnt = 0;
        /// <summary>
        /// Handle of the receive thread that con_ser starts; FormClosed aborts it.
        /// </summary>
        Thread rev_by_my;
        /// <summary>
        /// Set by the receive thread when the handshake pattern is seen; the UPDATE step clears it
        /// before each try.
        /// </summary>
        bool is_upg_m = false;
        /// <summary>
        /// Event-style reader: exactly 23 waiting bytes are copied into back_data and raise
        /// recv_flag without any step check. Any other count is read and discarded so the buffer
        /// does not fill.
        /// </summary>
        private void Serial_Received(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            try
            {
                int n = sp.BytesToRead;
                if (n == 0)
                    return;
                Console.WriteLine("length>>>>" + n + ">>>bord:" + bord_seri);
                if (n == 23)
                {
                    byte[] buff = new byte[n];
                    sp.Read(buff, 0, n);
                    for (int i = 0; i < n; i++)
                    {
                        back_data[i] = buff[i];

                    }
                    recv_len = n;
                    recv_flag = 1;
                    return;
                }
                else
                {
                    byte[] buff = new byte[n];
                    sp.Read(buff, 0, n);
                }

            }

            catch (Exception er)
            {
            }
        }

        /// <summary>
        /// Stops the worker loop from sending without ending its thread: with is_runing_upg at 0 or
        /// step at 0xFF, the loop keeps spinning and skips the switch.
        /// </summary>
        public void closeUpg()
        {
            UtilParam.is_runing_upg = 0;
            step = 0xFF;
        }
        /// <summary>
        /// Adds every byte modulo 256. For example, 0xF0 + 0x20 = 0x110, which is kept as 0x10.
        /// </summary>
        public static byte ComputeAdditionChecksum(byte[] data)
        {
            //1字节校验
            byte data_check = 0;
            foreach (var data_in in data)
            {
                data_check = (byte)(data_check + data_in);
            }
            return data_check;
        }

        //求和校验
        private byte SUM_Check(byte[] data_buff, int length)
        {
            int i = 0;

            byte cksum = 0x00;
            for (i = 0; i < length; i++)
            {
                cksum = (byte)(cksum + data_buff[i]);
            }

            return cksum;
        }
        /// <summary>
        /// 超时检测2
        /// </summary>
        public void check_timeout2()
        {
            // Counts seconds from the Unix epoch converted to local time. If send_work is set, it
            // spins until that count passes init_t + 10, then clears send_work and ends
            // check_send_timeout2.
            DateTime localTime = TimeZone.CurrentTimeZone.ToLocalTime(
        new DateTime(1970, 1, 1));
            if (send_work != 0)
            {
                while ((long)(DateTime.Now - localTime).TotalSeconds <= (init_t + 10))
                {

                }
                send_work = 0;
                if (check_send_timeout2.IsAlive)
                {
                    check_send_timeout2.Abort();
                }

            }

        }
        /// <summary>
        /// Starts an upgrade. It fills empty fields with their defaults, copies the settings into
        /// UtilParam and the snapshot fields, restarts the worker, opens the port, and only then
        /// loads the file and sets step, which releases the worker loop.
        /// </summary>
        private void btn_upg_Click(object sender, EventArgs e)
        {
            if (txt_page_size.Text.Equals(""))
            {
                txt_page_size.Text = "128";
            }
            if (txt_baudupg.Text.Equals(""))
            {
                txt_baudupg.Text = "115200";
            }
            if (txt_baudupg.Text.Equals(""))
            {
                txt_baudupg.Text = "115200";
            }
            if (txt_hank_dtime.Text.Equals(""))
            {
                txt_hank_dtime.Text = "200";
            }
            if (txt_file.Text.Equals(""))
            {
                lb_upg_statu.Text = "请选择文件";
                lb_upg_statu.ForeColor = Color.Red;
                return;

            }
            if (cm_serialport.Text.Equals(""))
            {
                lb_upg_statu.Text = "未识别到设备";
                lb_upg_statu.ForeColor = Color.Red;
                return;
            }

            txt_focus.Select();
            txt_focus.Focus();

            UtilParam.package_size = Convert.ToInt32(txt_page_size.Text);
            UtilParam.baud_upg = Convert.ToInt32(txt_baudupg.Text);
            UtilParam.hank_dtime = Convert.ToInt32(txt_hank_dtime.Text);
            // With a fixed baud, the search list is just the upgrade rate. Otherwise the full list
            // from baud_list_all is appended to baud_list, so baud_list grows by another copy on
            // each unchecked run.
            if (cb_fix_baud.Checked)
            {
                baud_list = new List<string>();
                baud_list.Add(txt_baudupg.Text);
            }
            else
            {
                foreach (var item in baud_list_all)
                {
                    baud_list.Add(item);
                }
            }

            cm_p_set_t = cm_p_set.Text;
            cm_databit_set_t = cm_databit_set.Text;
            cm_stopbit_set_t = cm_stopbit_set.Text;

            UtilParam.cur_uart = cm_serialport.Text;

            // count_baud is set on the first click and whenever it lies past the end of the list
            // (after a switch to a fixed baud); other runs resume the search from the index where
            // the previous search stopped.
            if (count_baud == -1 || count_baud >= baud_list.Count)
            {
                bord_seri = int.Parse(baud_list[baud_list.Count - 1]);
                count_baud = baud_list.Count - 1;
            }
            lb_upg_statu.Text = "升级中";
            lb_upg_statu.ForeColor = Color.Blue;
            btn_upg.Enabled = false;
            cm_p_set.Enabled = false;
            cm_databit_set.Enabled = false;
            cm_stopbit_set.Enabled = false;

            btn_stop.Enabled = true;
            cm_serialport.Enabled = false;

            pg_cnt = 0;

            // The old worker is aborted and the port closed before the new worker starts, so two
            // loops never drive serial_ at once.
            if (send_d != null && send_d.IsAlive)
            {
                send_d.Abort();
            }
            close_serial();
            // is_upging is set to 1 here as well as in the worker, so the receive thread that
            // con_ser starts does not see 0 and exit before the new worker has run.
            UtilParam.is_upging = 1;
            send_d = new Thread(send_upg_data);
            send_d.Start();

            Thread.Sleep(2);
            serial_ = new SerialPort();
            con_ser();

            try
            {


                FileStream fs = new FileStream(txt_file.Text, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs, Encoding.UTF8);
                int length = (int)fs.Length;
                binchar = br.ReadBytes(length);
                br.Close();
                // is_runing_upg = 1 together with step = 25 is what lets the waiting worker leave
                // its idle checks and begin the handshake.
                UtilParam.is_runing_upg = 1;

                step = STEP_CFG_A_UPDATE;

                // Packet count is rounded up. For example, a 1000-byte file with 128-byte packets
                // gives ceil(7.8125) = 8 packets, and the last one carries 104 file bytes.
                progressBar_upg.Maximum = (int)Math.Ceiling((double)binchar.Length / UtilParam.package_size);

                // firm_sum is the plain int sum of all file bytes, compared later with the 32-bit
                // value the device returns.
                firm_sum = 0;
                for (int j = 0; j < binchar.Length; j++)
                {
                    firm_sum += binchar[j];
                }
                firm_cur_num = 0;

            }
            catch (Exception er)
            {
                MessageBox.Show("文件异常或其他，已停止升级。");
                // A file that cannot be read leaves step at 0xFF and resets the controls through
                // the stop handler, so the worker stays idle.
                btn_stop_Click(null, null);
                return;
            }

        }

        /// <summary>
        /// Picks a .bin file and loads it right away to set the progress range and firm_sum, using
        /// the package_size already in UtilParam. It also puts the worker into the idle state.
        /// </summary>
        private void btn_brower_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "bin|*.bin";
                String[] files = null;
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    Stream myStream;
                    if ((myStream = openFileDialog.OpenFile()) != null)
                    {
                        files = openFileDialog.FileNames;
                        txt_file.Text = files[0];
                        myStream.Dispose();
                    }
                    step = 0xFF;
                    UtilParam.is_runing_upg = 0;
                    try
                    {
                        FileStream fs = new FileStream(txt_file.Text, FileMode.Open, FileAccess.Read);
                        BinaryReader br = new BinaryReader(fs, Encoding.UTF8);
                        int length = (int)fs.Length;
                        binchar = br.ReadBytes(length);
                        br.Close();
                        progressBar_upg.Maximum = (int)Math.Ceiling((double)binchar.Length / UtilParam.package_size);
                        firm_sum = 0;
                        for (int j = 0; j < binchar.Length; j++)
                        {
                            firm_sum += binchar[j];
                        }
                        firm_cur_num = 0;

                    }
                    catch (Exception er)
                    {
                        // On a read error, the controls and run flags are reset as after a stop,
                        // so a new upgrade can be started.
                        this.Invoke(new Action(() =>
                        {
                            lb_upg_statu.Text = "";
                            lb_upg_statu.ForeColor = Color.Gray;
                            btn_upg.Enabled = true;
                            cm_p_set.Enabled = true;
                            cm_databit_set.Enabled = true;
                            cm_stopbit_set.Enabled = true; btn_stop.Enabled = false;
                            cm_serialport.Enabled = true;
                            UtilParam.is_runing_upg = 0;
                            step = 0xFF;
                        }));
                        MessageBox.Show("文件异常，已停止升级。");
                        return;
                    }
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("exception!");
            }
        }

        /// <summary>
        /// Step values double as the command byte in frame byte 3 (25 to 30 are 0x19 to 0x1E); the
        /// receive thread compares reply byte 3 with step on that basis.
        /// </summary>
        const byte STEP_CFG_A_UPDATE = 25;
        const byte STEP_CFG_A_CMD_HAND_SHAKE = 26;
        const byte STEP_CFG_A_CMD_FIRMWARE = 27;
        const byte STEP_CFG_A_CMD_LAST_FIRMWARE = 28;
        const byte STEP_CFG_A_CMD_FIRMWARE_SUM = 29;
        const byte STEP_CFG_A_CMD_FIRMWARE_STATUS = 30;
        const byte STEP_CFG_A_CMD_KEY_STATUS = 31;

        /// <summary>
        /// Current protocol step; 0xFF means idle. It is written by both the UI thread and the
        /// worker.
        /// </summary>
        byte step = STEP_CFG_A_UPDATE;
        /// <summary>
        /// Packet index sent in frame bytes 4 and 5; as a ushort it limits a file to 65536 packets,
        /// for example 8,388,608 bytes at 128 bytes per packet.
        /// </summary>
        ushort firm_cur_num = 0;
        int num = 0;//校验值

        int firm_sum = 0;
        int pg_cnt = 0;
        /// <summary>
        /// Counts failed handshake tries at the current baud; two failures move the search to the
        /// next rate.
        /// </summary>
        int try_baud_cnt = 0;
        bool is_over_upg = false;
        /// <summary>
        /// Worker loop that sends every frame in order. A command frame is 23 bytes: 'h' ':', then
        /// 'W' or 'R', the command byte, bytes 4 to 19 of payload, a sum byte at 20, and 'E' '.' at
        /// 21 and 22. Payload bytes not rewritten by a step keep whatever the previous step left,
        /// and they are included in that frame's sum.
        /// </summary>
        public void send_upg_data()
        {
            if (send_data.Length < UtilParam.package_size + 9)
            {
                send_data = new byte[UtilParam.package_size + 9];
            }
            /**** 切换命令 ****/
            send_data[0] = (byte)'h';
            send_data[1] = (byte)':';
            send_data[2] = (byte)'W';
            send_data[3] = STEP_CFG_A_UPDATE;
            send_data[20] = 0x00;
            send_data[21] = (byte)'E';
            send_data[22] = (byte)'.';

            UtilParam.is_upging = 1;
            while (true)
            {


                // is_upging = 0 ends the loop, and with it the receive thread, which checks the
                // same flag.
                if (UtilParam.is_upging == 0)
                {
                    break;
                }

                // While in the handshake step, the packet index is reset to 0 on every pass, so a
                // restarted upgrade always begins at packet 0.
                if (step == STEP_CFG_A_UPDATE)
                {
                    firm_cur_num = 0;
                    try
                    {
                        this.Invoke(new Action(() =>
                        {
                            progressBar_upg.Step = 1;
                        }));
                    }
                    catch (Exception er)
                    {

                    }
                }
                if (UtilParam.is_runing_upg == 0)
                {
                    continue;
                }

                if (step == 0xff)
                {
                    continue;
                }

                try
                {
                    Thread.Sleep(2);
                    switch (step)
                    {
                        case STEP_CFG_A_UPDATE:
                            {

                                num = 0;
                                send_data[2] = (byte)'W';
                                send_data[3] = STEP_CFG_A_UPDATE;
                                //发送握手帧
                                send_data[20] = SUM_Check(send_data, 20);
                                is_upg_m = false;

                                // Each failed handshake alternates: the first failure only raises
                                // try_baud_cnt, and the second moves count_baud one rate down,
                                // wrapping from index 0 to the last index. With 17 rates the order
                                // is 1024000 twice, then 921600 twice, and so on. With a one-entry
                                // list the index stays 0.
                                if (Send_Data(send_data, 23) == 0)
                                {
                                    if (try_baud_cnt == 1)
                                    {
                                        count_baud--;
                                        if (count_baud < 0)
                                        {
                                            count_baud = baud_list.Count - 1;
                                        }
                                        try_baud_cnt = 0;
                                    }
                                    else
                                    {
                                        try_baud_cnt++;
                                    }
                                    bord_seri = int.Parse(baud_list[count_baud]);
                                    serial_.BaudRate = bord_seri;
                                }
                                else
                                {
                                    // A reply without the is_upg_m pattern keeps the step at
                                    // UPDATE, so the handshake is sent again at the same rate.
                                    if (is_upg_m)
                                    {
                                        step = STEP_CFG_A_CMD_HAND_SHAKE;
                                    }
                                    try_baud_cnt = 0;
                                }



                            }
                            break;
                        case STEP_CFG_A_CMD_HAND_SHAKE:
                            {
                                // After the handshake, the port switches to the user's upgrade
                                // baud before sending command 0x1A; the device has to answer at
                                // that rate for the step to move on.
                                bord_seri = UtilParam.baud_upg;


                                serial_.BaudRate = bord_seri;
                                num = 0;
                                send_data[2] = (byte)'W';
                                send_data[3] = STEP_CFG_A_CMD_HAND_SHAKE;
                                send_data[20] = SUM_Check(send_data, 20);

                                if (Send_Data(send_data, 23) != 0)
                                {
                                    step = STEP_CFG_A_CMD_FIRMWARE;
                                }
                            }
                            break;
                        // Data frame layout: 4-byte header, packet number at bytes 4 and 5,
                        // package_size file bytes from byte 6, then the sum, 'E' and '.'. For
                        // 128-byte packets the sum is at 134, 'E' at 135, '.' at 136, and the
                        // frame is 137 bytes long.
                        case STEP_CFG_A_CMD_FIRMWARE:
                            {
                                send_data[2] = (byte)'W';
                                send_data[3] = STEP_CFG_A_CMD_FIRMWARE;
                                send_data[4] = (byte)(firm_cur_num);
                                send_data[5] = (byte)(firm_cur_num >> 8);

                                for (int i = 0; i < UtilParam.package_size; i++)
                                {
                                    send_data[i + 6] = binchar[firm_cur_num * UtilParam.package_size + i];
                                }
                                send_data[UtilParam.package_size + 9 - 3] = SUM_Check(send_data, UtilParam.package_size + 9 - 3);//4+数据大小
                                send_data[UtilParam.package_size + 9 - 2] = (byte)'E';
                                send_data[UtilParam.package_size + 9 - 1] = (byte)'.';
                                num = 0;

                                if (Send_Data(send_data, UtilParam.package_size + 9) != 0)
                                {
                                    firm_cur_num++;

                                    // Full packets stop one before the last. With 8 packets,
                                    // indexes 0 to 6 are sent here; when firm_cur_num reaches 7
                                    // the step moves to the last-packet command.
                                    if (firm_cur_num >= (progressBar_upg.Maximum - 1))
                                    {
                                        step = STEP_CFG_A_CMD_LAST_FIRMWARE;
                                    }
                                    try
                                    {
                                        this.Invoke(new Action(() =>
                                        {

                                            progressBar_upg.Value = firm_cur_num;
                                            // Integer percent: packet 3 of 8 shows 300 / 8 = 37%.
                                            lb_upg_statu.Text = "升级进度：" + (firm_cur_num * 100) / progressBar_upg.Maximum + "%";
                                            lb_upg_statu.ForeColor = Color.Blue;
                                        }));
                                    }
                                    catch (Exception er)
                                    {

                                    }
                                }
                            }
                            break;
                        case STEP_CFG_A_CMD_LAST_FIRMWARE:
                            {
                                send_data[2] = (byte)'W';
                                send_data[3] = STEP_CFG_A_CMD_LAST_FIRMWARE;
                                send_data[4] = (byte)(firm_cur_num);
                                send_data[5] = (byte)(firm_cur_num >> 8);

                                // Bytes past the end of the file are sent as zeros. For a
                                // 1000-byte file, packet 7 holds bytes 896 to 999 and then 24 zero
                                // bytes. The zeros do not change firm_sum.
                                for (int i = 0; i < UtilParam.package_size; i++)
                                {
                                    if ((firm_cur_num * UtilParam.package_size + i) > binchar.Length - 1)
                                    {
                                        send_data[i + 6] = 0x00;
                                        continue;
                                    }
                                    send_data[i + 6] = binchar[firm_cur_num * UtilParam.package_size + i];
                                }
                                send_data[UtilParam.package_size + 9 - 3] = SUM_Check(send_data, UtilParam.package_size + 9 - 3);//4+数据大小
                                send_data[UtilParam.package_size + 9 - 2] = (byte)'E';
                                send_data[UtilParam.package_size + 9 - 1] = (byte)'.';


                                if (Send_Data(send_data, UtilParam.package_size + 9) != 0)
                                {
                                    step = STEP_CFG_A_CMD_FIRMWARE_SUM;

                                }

                            }
                            break;
                        // Asks for the device's sum with an 'R' frame and rebuilds it from reply
                        // bytes 4 to 7, little-endian. For example, 0x10 0x27 0x00 0x00 gives
                        // 0x2710, which is 10000. Only an exact match with firm_sum moves to the
                        // status command.
                        case STEP_CFG_A_CMD_FIRMWARE_SUM:
                            {
                                send_data[2] = (byte)'R';
                                send_data[3] = STEP_CFG_A_CMD_FIRMWARE_SUM;
                                send_data[20] = SUM_Check(send_data, 20);
                                send_data[21] = (byte)'E';
                                send_data[22] = (byte)'.';
                                if (Send_Data(send_data, 23) != 0)
                                {
                                    uint n = back_data[7];
                                    n = (n << 8);
                                    n = back_data[6] + n;
                                    n = (n << 8);
                                    n = back_data[5] + n;
                                    n = (n << 8);
                                    n = back_data[4] + n;
                                    if (n == firm_sum)
                                    {
                                        step = STEP_CFG_A_CMD_FIRMWARE_STATUS;
                                    }
                                    else
                                    {
                                        // On a mismatch the step ends at 0xFF, so the worker idles
                                        // with is_upging still 1 until the user starts again or
                                        // stops.
                                        step = STEP_CFG_A_UPDATE;
                                        step = 0xFF;
                                        close_serial();
                                        this.Invoke(new Action(() =>
                                        {
                                            lb_upg_statu.Text = "升级失败，请重试!";
                                            lb_upg_statu.ForeColor = Color.Red;
                                            btn_upg.Enabled = true;
                                            cm_p_set.Enabled = true;
                                            cm_databit_set.Enabled = true;
                                            cm_stopbit_set.Enabled = true; btn_stop.Enabled = false;
                                            cm_serialport.Enabled = true;
                                        }));
                                        continue;
                                    }
                                }
                            }
                            break;
                        // Sends command 0x1E with payload byte 1. Once the device answers, the
                        // port is closed and success is shown. is_upging is cleared, which ends
                        // this loop and the receive thread.
                        case STEP_CFG_A_CMD_FIRMWARE_STATUS:
                            {
                                send_data[2] = (byte)'W';
                                send_data[3] = STEP_CFG_A_CMD_FIRMWARE_STATUS;
                                send_data[4] = 0x01;
                                send_data[20] = SUM_Check(send_data, 20);
                                send_data[21] = (byte)'E';
                                send_data[22] = (byte)'.';
                                if (Send_Data(send_data, 23) != 0)
                                {
                                    try
                                    {
                                        close_serial();
                                        this.Invoke(new Action(() =>
                                        {
                                            progressBar_upg.Value = progressBar_upg.Maximum;
                                            lb_upg_statu.Text = "升级成功：" + 100 + "%";
                                            lb_upg_statu.ForeColor = Color.Blue;
                                            btn_upg.Enabled = true;
                                            cm_p_set.Enabled = true;
                                            cm_databit_set.Enabled = true;
                                            cm_stopbit_set.Enabled = true; btn_stop.Enabled = false;
                                            cm_serialport.Enabled = true;

                                        }));
                                        UtilParam.is_upging = 0;
                                        UtilParam.is_runing_upg = 1;

                                        step = 0xFF;
                                    }
                                    catch (Exception er)
                                    {

                                    }

                                }
                            }
                            break;
                        // Sends the 6-byte 'H' ':' 'f' 'w' 'E' '.' frame and then the 22-byte
                        // query used by read_dev_info. Reply byte 16 is zeroed first, so a value
                        // left from an earlier reply cannot pass the 0x56 test.
                        case STEP_CFG_A_CMD_KEY_STATUS:
                            {
                                send_data[0] = ((byte)'H');
                                send_data[1] = ((byte)':');
                                send_data[2] = ((byte)'f');
                                send_data[3] = ((byte)'w');
                                send_data[4] = ((byte)'E');
                                send_data[5] = ((byte)'.');

                                Send_Data(send_data, 6);


                                send_data[0] = ((byte)'I');
                                send_data[1] = ((byte)';');
                                send_data[2] = ((byte)'@');
                                send_data[3] = ((byte)'R');
                                send_data[20] = ((byte)'E');
                                send_data[21] = ((byte)'.');
                                back_data[16] = 0x00;
                                if (Send_Data(send_data, 22) != 0)
                                {
                                    if (back_data[16] == 0x56)
                                    {
                                        step = 0xff;

                                        close_serial();

                                        serial_.Open();
                                        serial_.Close();

                                        this.Invoke(new Action(() =>
                                        {
                                            progressBar_upg.Value = progressBar_upg.Maximum;
                                            lb_upg_statu.Text = "升级成功：" + 100 + "%";
                                            lb_upg_statu.ForeColor = Color.Blue;
                                            btn_upg.Enabled = true;
                                            cm_p_set.Enabled = true;
                                            cm_databit_set.Enabled = true;
                                            cm_stopbit_set.Enabled = true; btn_stop.Enabled = false;
                                            cm_serialport.Enabled = true;

                                        }));
                                    }
                                }

                            }
                            break;
                    }
                }
                catch (Exception er)
                {
                    // Any exception in a step closes the port; the next Send_Data finds it closed
                    // and calls con_ser to reconnect, and the same step is retried.
                    close_serial();
                }

            }

        }
        /// <summary>
        /// 发送数据方法
        /// </summary>
        /// <param name="data"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private byte Send_Data(byte[] data, int len)
        {
            if (!serial_.IsOpen)
            {
                con_ser();
            }
            recv_flag = 0;
            serial_.Write(data, 0, len);
            int usb_cnt = 200;
            // The wait count depends on step: the handshake and baud-switch steps (0x19, 0x1A) use
            // hank_dtime, packet 0 of the data step gets 1000, and everything else gets 200. Each
            // count is one Util.delayUs(1) call.
            if (step == STEP_CFG_A_UPDATE || step == STEP_CFG_A_CMD_HAND_SHAKE)
            {
                usb_cnt = UtilParam.hank_dtime;
            }
            if (step == STEP_CFG_A_CMD_FIRMWARE && firm_cur_num == 0)
            {
                usb_cnt = 1000;
            }
            int n_cnt = 0;
            while (true)
            {
                if (recv_flag == 1)
                {
                    break;
                }

                n_cnt++;
                if (n_cnt >= usb_cnt)
                {
                    return 0;
                }
                Util.delayUs(1);
            }
            return 1;
        }
        /// <summary>
        /// Tries up to 101 times to discard input, dispose and close the port, pausing 1 ms between
        /// tries. Errors are swallowed, so callers always continue.
        /// </summary>
        public void close_serial()
        {
            try
            {
                int cnt_closecom = 0;
                while (serial_.IsOpen)
                {
                    serial_.DiscardInBuffer();
                    serial_.Dispose();
                    serial_.Close();
                    if (cnt_closecom == 100)
                    {
                        break;
                    }
                    cnt_closecom++;
                    Thread.Sleep(1);
                }
            }
            catch (Exception er)
            {
            }
        }
        /// <summary>
        /// Saves every setting as key:value lines that the constructor reads back, then stops the
        /// upgrade and closes the port. FileMode.Create truncates an existing file, so both
        /// branches replace the old contents. The txt_slave entry is written but not read by the
        /// constructor.
        /// </summary>
        private void Upg_frm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                string data_set = "can_upg_file_url:" + txt_file.Text + "\n"
                            + "package_size:" + txt_page_size.Text + "\n"
                            + "baud_upg:" + txt_baudupg.Text + "\n"
                            + "fix_baud:" + cb_fix_baud.Checked + "\n"
                            + "serialport:" + cm_serialport.Text + "\n"
                            + "hank_dtime:" + txt_hank_dtime.Text + "\n"
                            + "txt_slave:" + 11;

                if (!Directory.Exists("C:\\dalvavik"))
                {
                    Directory.CreateDirectory("C:\\dalvavik");
                }
                if (!File.Exists("C:\\dalvavik\\can_usb_upg_uart_set.txt"))
                {

                    FileStream fs = new FileStream("C:\\dalvavik\\can_usb_upg_uart_set.txt", FileMode.Create, FileAccess.Write);
                    StreamWriter sw = new StreamWriter(fs);
                    //开始写入
                    sw.Write(data_set);
                    //清空缓冲区
                    sw.Flush();
                    fs.Flush();
                    fs.Close();
                }
                else
                {
                    FileStream fs = new FileStream("C:\\dalvavik\\can_usb_upg_uart_set.txt", System.IO.FileMode.Create, System.IO.FileAccess.Write);//创建写入文件 
                    StreamWriter sw = new StreamWriter(fs);
                    sw.WriteLine(data_set);
                    sw.Close();
                    fs.Close();
                }
                closeUpg();
                close_serial();
                try
                {
                    // Both branches let the form close; the catch below is the only path that
                    // cancels closing.
                    if (UtilParam.is_runing_upg == 1)
                    {
                        e.Cancel = false;
                    }
                    else
                    {
                        close_serial();
                        e.Cancel = false;
                    }
                }
                catch (Exception er)
                {
                    close_serial();
                    e.Cancel = true;
                    timer1.Enabled = true;
                }
            }
            catch (Exception er)
            {
                Console.WriteLine(er.Message);
            }
        }

        /// <summary>
        /// Stop order matters: the flags are cleared first so the worker skips its switch, then the
        /// worker is aborted and the port closed. is_upging = 0 comes last and ends the receive
        /// thread's loop.
        /// </summary>
        private void btn_stop_Click(object sender, EventArgs e)
        {
            UtilParam.is_runing_upg = 0;
            step = 0xFF;
            try
            {
                btn_stop.Enabled = false;
                btn_upg.Enabled = true;
                cm_p_set.Enabled = true;
                cm_databit_set.Enabled = true;
                cm_stopbit_set.Enabled = true;
                cm_serialport.Enabled = true;
                lb_upg_statu.Text = "已停止";
                lb_upg_statu.ForeColor = Color.Blue;
                if (send_d != null && send_d.IsAlive)
                {
                    send_d.Abort();
                }

                close_serial();

                UtilParam.is_upging = 0;

            }
            catch (Exception er)
            {
                lb_upg_statu.Text = "异常";
                lb_upg_statu.ForeColor = Color.Red;
                btn_stop.Enabled = false;
                btn_upg.Enabled = true;
                cm_p_set.Enabled = true;
                cm_databit_set.Enabled = true;
                cm_stopbit_set.Enabled = true;
                cm_serialport.Enabled = true;
            }
        }
        public void throw_sendc()
        {
            try
            {
                int cfrun = 0;
                int cf = 1 / cfrun;
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Handler of the hidden test button: it resets the upgrade state and reconnects with the
        /// current snapshot settings.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            close_serial();
            closeUpg();
            con_ser();
        }

        /// <summary>
        /// Final cleanup after closing: closes the port and aborts both threads if they are still
        /// running.
        /// </summary>
        private void Upg_frm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                close_serial();
                if (send_d != null && send_d.IsAlive)
                {
                    send_d.Abort();
                }
                if (rev_by_my != null && rev_by_my.IsAlive)
                {
                    rev_by_my.Abort();

                }
            }
            catch (Exception er)
            {

            }
        }

        /// <summary>
        /// The three numeric fields all filter key presses through Util.Uint32_textBox_KeyPress.
        /// </summary>
        private void txt_page_size_KeyPress(object sender, KeyPressEventArgs e)
        {
            Util.Uint32_textBox_KeyPress(sender, e);
        }

        private void txt_baudupg_KeyPress(object sender, KeyPressEventArgs e)
        {
            Util.Uint32_textBox_KeyPress(sender, e);
        }

        private void txt_hank_dtime_KeyPress(object sender, KeyPressEventArgs e)
        {
            Util.Uint32_textBox_KeyPress(sender, e);
        }

        private void btn_scan_dev_Click(object sender, EventArgs e)
        {
            scan_dev();
        }

        /// <summary>
        /// Opens the drop-down on any click on the combo box, not only on its arrow.
        /// </summary>
        private void cmb_dev_index_Click(object sender, EventArgs e)
        {
            cmb_dev_index.DroppedDown = true;
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the form's controls. The designer values (128-byte packets, 115200 upgrade baud,
        /// 200 handshake wait, fixed baud checked, NONE / 8 / 1) act as defaults that the
        /// constructor may replace from the settings file.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Upg_frm));
            this.progressBar_upg = new System.Windows.Forms.ProgressBar();
            this.btn_stop = new System.Windows.Forms.Button();
            this.btn_upg = new System.Windows.Forms.Button();
            this.btn_brower = new System.Windows.Forms.Button();
            this.txt_file = new System.Windows.Forms.TextBox();
            this.lb_upg_statu = new System.Windows.Forms.Label();
            this.lb_sel_file = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.button1 = new System.Windows.Forms.Button();
            this.p_hide = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.cmb_dev_index = new System.Windows.Forms.ComboBox();
            this.btn_scan_dev = new System.Windows.Forms.Button();
            this.gb_uart_set = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.cm_stopbit_set = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cm_databit_set = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cm_p_set = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cm_serialport = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.txt_page_size = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.txt_baudupg = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.cb_fix_baud = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.txt_hank_dtime = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.txt_focus = new System.Windows.Forms.TextBox();
            this.p_hide.SuspendLayout();
            this.gb_uart_set.SuspendLayout();
            this.SuspendLayout();
            // 
            // progressBar_upg
            // 
            this.progressBar_upg.Location = new System.Drawing.Point(23, 412);
            this.progressBar_upg.Name = "progressBar_upg";
            this.progressBar_upg.Size = new System.Drawing.Size(427, 23);
            this.progressBar_upg.TabIndex = 12;
            // 
            // btn_stop
            // 
            this.btn_stop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_stop.Enabled = false;
            this.btn_stop.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_stop.Location = new System.Drawing.Point(290, 366);
            this.btn_stop.Name = "btn_stop";
            this.btn_stop.Size = new System.Drawing.Size(96, 27);
            this.btn_stop.TabIndex = 10;
            this.btn_stop.Text = "停止";
            this.btn_stop.UseVisualStyleBackColor = true;
            this.btn_stop.Click += new System.EventHandler(this.btn_stop_Click);
            // 
            // btn_upg
            // 
            this.btn_upg.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_upg.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_upg.Location = new System.Drawing.Point(141, 366);
            this.btn_upg.Name = "btn_upg";
            this.btn_upg.Size = new System.Drawing.Size(96, 27);
            this.btn_upg.TabIndex = 11;
            this.btn_upg.Text = "升级";
            this.btn_upg.UseVisualStyleBackColor = true;
            this.btn_upg.Click += new System.EventHandler(this.btn_upg_Click);
            // 
            // btn_brower
            // 
            this.btn_brower.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_brower.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_brower.Location = new System.Drawing.Point(392, 176);
            this.btn_brower.Name = "btn_brower";
            this.btn_brower.Size = new System.Drawing.Size(65, 66);
            this.btn_brower.TabIndex = 8;
            this.btn_brower.Text = "浏览";
            this.btn_brower.UseVisualStyleBackColor = true;
            this.btn_brower.Click += new System.EventHandler(this.btn_brower_Click);
            // 
            // txt_file
            // 
            this.txt_file.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txt_file.Location = new System.Drawing.Point(99, 158);
            this.txt_file.Multiline = true;
            this.txt_file.Name = "txt_file";
            this.txt_file.ReadOnly = true;
            this.txt_file.Size = new System.Drawing.Size(287, 122);
            this.txt_file.TabIndex = 7;
            // 
            // lb_upg_statu
            // 
            this.lb_upg_statu.AutoSize = true;
            this.lb_upg_statu.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lb_upg_statu.Location = new System.Drawing.Point(29, 447);
            this.lb_upg_statu.Name = "lb_upg_statu";
            this.lb_upg_statu.Size = new System.Drawing.Size(0, 20);
            this.lb_upg_statu.TabIndex = 5;
            // 
            // lb_sel_file
            // 
            this.lb_sel_file.AutoSize = true;
            this.lb_sel_file.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lb_sel_file.Location = new System.Drawing.Point(19, 165);
            this.lb_sel_file.Name = "lb_sel_file";
            this.lb_sel_file.Size = new System.Drawing.Size(79, 20);
            this.lb_sel_file.TabIndex = 6;
            this.lb_sel_file.Text = "选择文件：";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.LightSkyBlue;
            this.panel1.Location = new System.Drawing.Point(-2, -1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(524, 10);
            this.panel1.TabIndex = 29;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(26, 24);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(48, 23);
            this.button1.TabIndex = 30;
            this.button1.Text = "test";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // p_hide
            // 
            this.p_hide.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.p_hide.Controls.Add(this.button1);
            this.p_hide.Location = new System.Drawing.Point(557, 52);
            this.p_hide.Name = "p_hide";
            this.p_hide.Size = new System.Drawing.Size(184, 151);
            this.p_hide.TabIndex = 31;
            this.p_hide.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(22, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 20);
            this.label1.TabIndex = 6;
            this.label1.Text = "设备索引：";
            this.label1.Visible = false;
            // 
            // cmb_dev_index
            // 
            this.cmb_dev_index.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cmb_dev_index.FormattingEnabled = true;
            this.cmb_dev_index.Location = new System.Drawing.Point(102, 30);
            this.cmb_dev_index.Name = "cmb_dev_index";
            this.cmb_dev_index.Size = new System.Drawing.Size(209, 20);
            this.cmb_dev_index.TabIndex = 32;
            this.cmb_dev_index.Visible = false;
            this.cmb_dev_index.Click += new System.EventHandler(this.cmb_dev_index_Click);
            // 
            // btn_scan_dev
            // 
            this.btn_scan_dev.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_scan_dev.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_scan_dev.Location = new System.Drawing.Point(317, 27);
            this.btn_scan_dev.Name = "btn_scan_dev";
            this.btn_scan_dev.Size = new System.Drawing.Size(72, 27);
            this.btn_scan_dev.TabIndex = 11;
            this.btn_scan_dev.Text = "扫描";
            this.btn_scan_dev.UseVisualStyleBackColor = true;
            this.btn_scan_dev.Visible = false;
            this.btn_scan_dev.Click += new System.EventHandler(this.btn_scan_dev_Click);
            // 
            // gb_uart_set
            // 
            this.gb_uart_set.Controls.Add(this.label5);
            this.gb_uart_set.Controls.Add(this.cm_stopbit_set);
            this.gb_uart_set.Controls.Add(this.label4);
            this.gb_uart_set.Controls.Add(this.cm_databit_set);
            this.gb_uart_set.Controls.Add(this.label3);
            this.gb_uart_set.Controls.Add(this.cm_p_set);
            this.gb_uart_set.Controls.Add(this.label2);
            this.gb_uart_set.Controls.Add(this.cm_serialport);
            this.gb_uart_set.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.gb_uart_set.Location = new System.Drawing.Point(13, 15);
            this.gb_uart_set.Name = "gb_uart_set";
            this.gb_uart_set.Size = new System.Drawing.Size(449, 106);
            this.gb_uart_set.TabIndex = 33;
            this.gb_uart_set.TabStop = false;
            this.gb_uart_set.Text = "串口参数";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label5.Location = new System.Drawing.Point(310, 22);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 20);
            this.label5.TabIndex = 6;
            this.label5.Text = "停止位：";
            // 
            // cm_stopbit_set
            // 
            this.cm_stopbit_set.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cm_stopbit_set.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cm_stopbit_set.FormattingEnabled = true;
            this.cm_stopbit_set.Items.AddRange(new object[] {
            "1",
            "1.5",
            "2"});
            this.cm_stopbit_set.Location = new System.Drawing.Point(314, 45);
            this.cm_stopbit_set.Name = "cm_stopbit_set";
            this.cm_stopbit_set.Size = new System.Drawing.Size(75, 25);
            this.cm_stopbit_set.TabIndex = 32;
            this.cm_stopbit_set.Text = "1";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new System.Drawing.Point(224, 22);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 20);
            this.label4.TabIndex = 6;
            this.label4.Text = "数据位：";
            // 
            // cm_databit_set
            // 
            this.cm_databit_set.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cm_databit_set.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cm_databit_set.FormattingEnabled = true;
            this.cm_databit_set.Items.AddRange(new object[] {
            "7",
            "8",
            "9"});
            this.cm_databit_set.Location = new System.Drawing.Point(228, 45);
            this.cm_databit_set.Name = "cm_databit_set";
            this.cm_databit_set.Size = new System.Drawing.Size(75, 25);
            this.cm_databit_set.TabIndex = 32;
            this.cm_databit_set.Text = "8";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.Location = new System.Drawing.Point(138, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 20);
            this.label3.TabIndex = 6;
            this.label3.Text = "校验位：";
            // 
            // cm_p_set
            // 
            this.cm_p_set.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cm_p_set.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cm_p_set.FormattingEnabled = true;
            this.cm_p_set.Items.AddRange(new object[] {
            "NONE",
            "ODD",
            "EVEN"});
            this.cm_p_set.Location = new System.Drawing.Point(142, 45);
            this.cm_p_set.Name = "cm_p_set";
            this.cm_p_set.Size = new System.Drawing.Size(75, 25);
            this.cm_p_set.TabIndex = 32;
            this.cm_p_set.Text = "NONE";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(53, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 20);
            this.label2.TabIndex = 6;
            this.label2.Text = "串口号：";
            // 
            // cm_serialport
            // 
            this.cm_serialport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cm_serialport.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cm_serialport.FormattingEnabled = true;
            this.cm_serialport.Location = new System.Drawing.Point(57, 45);
            this.cm_serialport.Name = "cm_serialport";
            this.cm_serialport.Size = new System.Drawing.Size(75, 25);
            this.cm_serialport.TabIndex = 32;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label6.Location = new System.Drawing.Point(19, 288);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(79, 20);
            this.label6.TabIndex = 34;
            this.label6.Text = "每包大小：";
            // 
            // txt_page_size
            // 
            this.txt_page_size.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txt_page_size.Location = new System.Drawing.Point(99, 287);
            this.txt_page_size.Name = "txt_page_size";
            this.txt_page_size.Size = new System.Drawing.Size(60, 26);
            this.txt_page_size.TabIndex = 35;
            this.txt_page_size.Text = "128";
            this.txt_page_size.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_page_size_KeyPress);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(166, 294);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(47, 12);
            this.label7.TabIndex = 36;
            this.label7.Text = "默认128";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label8.Location = new System.Drawing.Point(219, 288);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(93, 20);
            this.label8.TabIndex = 34;
            this.label8.Text = "升级波特率：";
            // 
            // txt_baudupg
            // 
            this.txt_baudupg.Cursor = System.Windows.Forms.Cursors.Hand;
            this.txt_baudupg.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txt_baudupg.Location = new System.Drawing.Point(299, 287);
            this.txt_baudupg.Name = "txt_baudupg";
            this.txt_baudupg.Size = new System.Drawing.Size(87, 26);
            this.txt_baudupg.TabIndex = 35;
            this.txt_baudupg.Text = "115200";
            this.txt_baudupg.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_baudupg_KeyPress);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(395, 294);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 12);
            this.label9.TabIndex = 36;
            this.label9.Text = "默认115200";
            // 
            // cb_fix_baud
            // 
            this.cb_fix_baud.AutoSize = true;
            this.cb_fix_baud.Checked = true;
            this.cb_fix_baud.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_fix_baud.Cursor = System.Windows.Forms.Cursors.Hand;
            this.cb_fix_baud.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.cb_fix_baud.Location = new System.Drawing.Point(20, 319);
            this.cb_fix_baud.Name = "cb_fix_baud";
            this.cb_fix_baud.Size = new System.Drawing.Size(98, 24);
            this.cb_fix_baud.TabIndex = 37;
            this.cb_fix_baud.Text = "固定波特率";
            this.cb_fix_baud.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label10.Location = new System.Drawing.Point(233, 321);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(79, 20);
            this.label10.TabIndex = 34;
            this.label10.Text = "握手延时：";
            // 
            // txt_hank_dtime
            // 
            this.txt_hank_dtime.Cursor = System.Windows.Forms.Cursors.Hand;
            this.txt_hank_dtime.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txt_hank_dtime.Location = new System.Drawing.Point(299, 320);
            this.txt_hank_dtime.Name = "txt_hank_dtime";
            this.txt_hank_dtime.Size = new System.Drawing.Size(87, 26);
            this.txt_hank_dtime.TabIndex = 35;
            this.txt_hank_dtime.Text = "200";
            this.txt_hank_dtime.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_hank_dtime_KeyPress);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label11.Location = new System.Drawing.Point(394, 327);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(65, 12);
            this.label11.TabIndex = 34;
            this.label11.Text = "ms 默认200";
            // 
            // txt_focus
            // 
            this.txt_focus.Location = new System.Drawing.Point(399, 459);
            this.txt_focus.Name = "txt_focus";
            this.txt_focus.Size = new System.Drawing.Size(25, 21);
            this.txt_focus.TabIndex = 38;
            this.txt_focus.Visible = false;
            // 
            // Upg_frm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ClientSize = new System.Drawing.Size(475, 491);
            this.Controls.Add(this.txt_focus);
            this.Controls.Add(this.cb_fix_baud);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.txt_hank_dtime);
            this.Controls.Add(this.txt_baudupg);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.txt_page_size);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.gb_uart_set);
            this.Controls.Add(this.cmb_dev_index);
            this.Controls.Add(this.p_hide);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.progressBar_upg);
            this.Controls.Add(this.btn_stop);
            this.Controls.Add(this.btn_scan_dev);
            this.Controls.Add(this.btn_upg);
            this.Controls.Add(this.btn_brower);
            this.Controls.Add(this.txt_file);
            this.Controls.Add(this.lb_upg_statu);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lb_sel_file);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Upg_frm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " 示例科技串口设备固件升级工具V1.0.6";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Upg_frm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Upg_frm_FormClosed);
            this.p_hide.ResumeLayout(false);
            this.gb_uart_set.ResumeLayout(false);
            this.gb_uart_set.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ProgressBar progressBar_upg;
        private System.Windows.Forms.Button btn_stop;
        private System.Windows.Forms.Button btn_upg;
        private System.Windows.Forms.Button btn_brower;
        private System.Windows.Forms.TextBox txt_file;
        private System.Windows.Forms.Label lb_upg_statu;
        private System.Windows.Forms.Label lb_sel_file;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Panel p_hide;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmb_dev_index;
        private System.Windows.Forms.Button btn_scan_dev;
        private System.Windows.Forms.GroupBox gb_uart_set;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cm_stopbit_set;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cm_databit_set;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cm_p_set;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cm_serialport;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox txt_page_size;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox txt_baudupg;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.CheckBox cb_fix_baud;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox txt_hank_dtime;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txt_focus;
    }
}
