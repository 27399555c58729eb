/*
 * Drives the real upgrade window as the program joins it: Upg_frm with the SetupAPI stand-in
 * (LD_LIBRARY_PATH) and the bootloader stand-in on a pseudo-terminal (LD_PRELOAD library), both
 * set up by the README's test command. Each test runs in its own working folder, where the
 * settings file lands, and closes its forms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Usb_can;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Usb_can.Tests
{
    public class UpgFrmTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "upg_test_" + Guid.NewGuid().ToString("N"));
        readonly List<Form> forms = new List<Form>();
        Process bootloader;

        public UpgFrmTests()
        {
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            Environment.SetEnvironmentVariable("SETUPAPI_DEVICES", Path.Combine(dir, "devices.txt"));
        }

        public void Dispose()
        {
            foreach (Form f in forms)
            {
                f.Close();
            }
            if (bootloader != null && !bootloader.HasExited)
            {
                bootloader.Kill();
                bootloader.WaitForExit();
            }
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(dir, true);
        }

        Form Open()
        {
            Form f = new Upg_frm();
            forms.Add(f);
            f.Show();
            Application.DoEvents();
            return f;
        }

        static T Ctl<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        static bool Pump(Func<bool> done, int ms)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return done();
        }

        /// <summary>
        /// Starts the bootloader stand-in on a pty linked at dir/ttyBOOT and returns that path.
        /// </summary>
        string StartBootloader(string options = "")
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "bootloader.py")))
            {
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            }
            string port = Path.Combine(dir, "ttyBOOT");
            bootloader = Process.Start(new ProcessStartInfo("python3",
                Path.Combine(root, "stubs", "bootloader.py") + " " + port + " " + Path.Combine(dir, "flash.bin") + " " + options)
            { UseShellExecute = false });
            Assert.True(Pump(() => File.Exists(port), 5000));
            return port;
        }

        /// <summary>
        /// A firmware file of 1000 bytes unless told otherwise: 8 packets of 128, the last one 104
        /// bytes.
        /// </summary>
        byte[] WriteFirmware(int length = 1000)
        {
            byte[] data = new byte[length];
            new Random(7).NextBytes(data);
            File.WriteAllBytes(Path.Combine(dir, "fw.bin"), data);
            return data;
        }

        Form Upgrade(string port, bool fixBaud, string packetSize = "128")
        {
            Form f = Open();
            Ctl<TextBox>(f, "txt_file").Text = Path.Combine(dir, "fw.bin");
            Ctl<ComboBox>(f, "cm_serialport").Text = port;
            Ctl<CheckBox>(f, "cb_fix_baud").Checked = fixBaud;
            Ctl<TextBox>(f, "txt_page_size").Text = packetSize;
            Ctl<Button>(f, "btn_upg").PerformClick();
            return f;
        }

        [Fact]
        public void Scan_lists_adapters_and_rescan_lists_the_new_set()
        {
            File.WriteAllText(Path.Combine(dir, "devices.txt"),
                "Ports\tUSB\\VID_3562&PID_0100&REV_0200\tUSB-CANFD (COM3)\n"
                + "HIDClass\tUSB\\VID_3562&PID_0101&REV_0200\tHID device (COM8)\n"
                + "Ports\tUSB\\VID_0403&PID_6001&REV_0600\tUSB Serial Port (COM5)\n"
                + "Ports\tUSB\\VID_3562&PID_0102&REV_0200\tUSB-CAN (COM4)\n"
                + "Ports\tUSB\\VID_3562&PID_0999&REV_0200\tUSB Serial Device (COM9)\n");
            Form f = Open();
            ComboBox devs = Ctl<ComboBox>(f, "cmb_dev_index");
            Assert.Equal(new[] { "0 COM3 USB-CANFD 双通道", "1 COM4 USB-CAN 双通道", "2 COM9 其他设备" },
                devs.Items.Cast<object>().Select(o => o.ToString()));

            File.WriteAllText(Path.Combine(dir, "devices.txt"),
                "Ports\tUSB\\VID_3562&PID_0103&REV_0200\tUSB-CAN (COM12)\n");
            Button scan = Ctl<Button>(f, "btn_scan_dev");
            scan.Visible = true;
            scan.PerformClick();
            Assert.Equal(new[] { "0 COM12 USB-CAN 单通道" }, devs.Items.Cast<object>().Select(o => o.ToString()));
        }

        [Theory]
        [InlineData("128", 1000, 8, 24)]
        [InlineData("1024", 3000, 3, 72)]
        public void Upgrade_at_fixed_baud_sends_the_whole_file(string packetSize, int length, int packets, int padding)
        {
            byte[] data = WriteFirmware(length);
            Form f = Upgrade(StartBootloader(), true, packetSize);
            Label status = Ctl<Label>(f, "lb_upg_statu");
            Assert.True(Pump(() => status.Text == "升级成功：100%", 20000), status.Text);
            ProgressBar bar = Ctl<ProgressBar>(f, "progressBar_upg");
            Assert.Equal(packets, bar.Maximum);
            Assert.Equal(bar.Maximum, bar.Value);
            Assert.True(Ctl<Button>(f, "btn_upg").Enabled);
            Assert.Equal(data.Concat(new byte[padding]), File.ReadAllBytes(Path.Combine(dir, "flash.bin")));
        }

        [Fact]
        public void Baud_search_reaches_the_rate_the_bootloader_answers()
        {
            WriteFirmware();
            Form f = Upgrade(StartBootloader("--baud 115200"), false);
            Label status = Ctl<Label>(f, "lb_upg_statu");
            Assert.True(Pump(() => status.Text == "升级成功：100%", 30000), status.Text);
        }

        [Fact]
        public void Fixed_baud_after_a_stopped_search_starts_at_the_fixed_rate()
        {
            WriteFirmware();
            Form f = Upgrade(StartBootloader("--baud 115200"), false);
            Label status = Ctl<Label>(f, "lb_upg_statu");
            Pump(() => false, 500);
            Ctl<Button>(f, "btn_stop").PerformClick();
            Ctl<CheckBox>(f, "cb_fix_baud").Checked = true;
            Ctl<Button>(f, "btn_upg").PerformClick();
            // A stale search index would walk down to the one fixed rate, two tries a step.
            Assert.True(Pump(() => status.Text == "升级成功：100%", 5000), status.Text);
        }

        [Fact]
        public void Sum_mismatch_fails_and_enables_upgrade_again()
        {
            WriteFirmware();
            Form f = Upgrade(StartBootloader("--flash 512"), true);
            Label status = Ctl<Label>(f, "lb_upg_statu");
            Assert.True(Pump(() => status.Text == "升级失败，请重试!", 20000), status.Text);
            Assert.True(Ctl<Button>(f, "btn_upg").Enabled);
        }

        [Fact]
        public void Upgrade_needs_a_file_and_a_port()
        {
            Form f = Open();
            Label status = Ctl<Label>(f, "lb_upg_statu");
            Button upg = Ctl<Button>(f, "btn_upg");
            Ctl<TextBox>(f, "txt_file").Text = "";
            upg.PerformClick();
            Assert.Equal("请选择文件", status.Text);
            Assert.True(upg.Enabled);

            Ctl<TextBox>(f, "txt_file").Text = Path.Combine(dir, "fw.bin");
            Ctl<ComboBox>(f, "cm_serialport").Text = "";
            upg.PerformClick();
            Assert.Equal("未识别到设备", status.Text);
            Assert.True(upg.Enabled);
        }

        [Fact]
        public void Stop_ends_an_unanswered_upgrade()
        {
            WriteFirmware();
            Form f = Upgrade(StartBootloader("--baud 9600"), true);
            Label status = Ctl<Label>(f, "lb_upg_statu");
            Pump(() => false, 500);
            Assert.Equal("升级中", status.Text);
            Ctl<Button>(f, "btn_stop").PerformClick();
            Assert.Equal("已停止", status.Text);
            Assert.True(Ctl<Button>(f, "btn_upg").Enabled);
        }

        [Fact]
        public void Settings_come_back_in_a_new_window()
        {
            Form f = Open();
            Ctl<TextBox>(f, "txt_file").Text = "/data/fw_v2.bin";
            Ctl<TextBox>(f, "txt_page_size").Text = "256";
            Ctl<TextBox>(f, "txt_baudupg").Text = "57600";
            Ctl<CheckBox>(f, "cb_fix_baud").Checked = false;
            Ctl<TextBox>(f, "txt_hank_dtime").Text = "300";
            Ctl<ComboBox>(f, "cm_serialport").Text = "/dev/ttyUSB7";
            f.Close();

            Form g = Open();
            Assert.Equal("/data/fw_v2.bin", Ctl<TextBox>(g, "txt_file").Text);
            Assert.Equal("256", Ctl<TextBox>(g, "txt_page_size").Text);
            Assert.Equal("57600", Ctl<TextBox>(g, "txt_baudupg").Text);
            Assert.False(Ctl<CheckBox>(g, "cb_fix_baud").Checked);
            Assert.Equal("300", Ctl<TextBox>(g, "txt_hank_dtime").Text);
            Assert.Equal("/dev/ttyUSB7", Ctl<ComboBox>(g, "cm_serialport").Text);
        }

        [Fact]
        public void Browse_picks_a_file_and_sets_the_progress_range()
        {
            WriteFirmware();
            // Where the folder that Mono's dialog showed last (kept in ~/.mono) is gone, it opens
            // the desktop folder instead, and warns in a message box if that is missing too.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", dir);
            Form f = Open();
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o != f);
                if (dialog == null)
                {
                    return;
                }
                timer.Stop();
                dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text != "bin").Text = Path.Combine(dir, "fw.bin");
                dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            };
            timer.Start();
            Ctl<Button>(f, "btn_brower").PerformClick();
            timer.Dispose();
            Assert.Equal(Path.Combine(dir, "fw.bin"), Ctl<TextBox>(f, "txt_file").Text);
            Assert.Equal(8, Ctl<ProgressBar>(f, "progressBar_upg").Maximum);
        }

        [Fact]
        public void Number_fields_take_digits_and_backspace_only()
        {
            Form f = Open();
            MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (string name in new[] { "txt_page_size", "txt_baudupg", "txt_hank_dtime" })
            {
                foreach (char key in new[] { 'a', '5', '\b' })
                {
                    KeyPressEventArgs e = new KeyPressEventArgs(key);
                    keyPress.Invoke(Ctl<TextBox>(f, name), new object[] { e });
                    Assert.True(e.Handled == (key == 'a'), name + " " + (int)key);
                }
            }
        }
    }
}
