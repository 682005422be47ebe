/*
 * Runs the exposure-control plug-in against the USB-IO driver chosen through the USBIO_DEVICE
 * variable, and checks the port writes it prints and the messages it logs. Each test builds
 * plug-ins through Start, which sets the variable, initializes each plug-in with a recording host
 * and activates it. The constructor resets saved settings and sends console output into a buffer.
 * Dispose restores the console, clears the variable and disposes every plug-in that Start made.
 * Pins returns and clears the printed lines, so each assertion sees only the writes since the
 * previous call. ConfigureWithOK drives the configuration dialog by timer, so settings saved with
 * OK carry over to the next plug-in that Start creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using com.bridenia.iAG.IO.ExposureControlUSBIO;
using com.bridenia.iAG.PluginHost;
using Xunit;

// the plug-in and the USB-IO stand-in keep static state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExposureControlUSBIO.Tests
{
    public class ExposureControlUSBIOv2Tests : IDisposable
    {
        private class Host : IiAGPluginHost
        {
            public readonly List<string> Logs = new List<string>();
            public bool IsLoggingEnable { get { return true; } }
            public void Logging(Loglevel level, string message) { Logs.Add(level + ": " + message); }
        }

        private readonly Host host = new Host();
        private readonly StringWriter pins = new StringWriter();
        private readonly TextWriter console = Console.Out;
        private readonly List<ExposureControlUSBIOv2> plugins = new List<ExposureControlUSBIOv2>();

        public ExposureControlUSBIOv2Tests()
        {
            // Resetting the saved settings first keeps a choice stored by OK in one test from
            // changing the bit or polarity in the next.
            com.bridenia.iAG.IO.ExposureControlUSBIO.Properties.Settings.Default.Reset();
            Console.SetOut(pins);
        }

        public void Dispose()
        {
            plugins.ForEach(p => p.Dispose());
            Console.SetOut(console);
            Environment.SetEnvironmentVariable("USBIO_DEVICE", null);
        }

        private ExposureControlUSBIOv2 Start(string device)
        {
            Environment.SetEnvironmentVariable("USBIO_DEVICE", device);
            var plugin = new ExposureControlUSBIOv2();
            plugins.Add(plugin);
            plugin.Initialize(host);
            plugin.Activate();
            return plugin;
        }

        // the pins printed since the last call
        private string[] Pins()
        {
            string[] lines = pins.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            pins.GetStringBuilder().Clear();
            return lines;
        }

        // opens the configuration dialog as the host does and clicks OK once it shows
        private static void ConfigureWithOK(ExposureControlUSBIOv2 plugin)
        {
            using (var timer = new Timer { Interval = 100 })
            {
                // A Windows Forms timer ticks through this thread's message loop, so the tick can
                // only arrive while ShowConfig keeps messages flowing, which lets the handler find
                // the open dialog.
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    ((Button)Application.OpenForms.OfType<FormConfig>().Single().Controls["buttonOK"]).PerformClick();
                };
                timer.Start();
                plugin.ShowConfig();
            }
        }

        [Fact]
        public void Initialize_FindsTheBoardAndTurnsBothPortsOff_OrLogsThatItIsMissing()
        {
            var plugin = Start("USB-IO2.0");
            Assert.True(plugin.CanUse);
            Assert.Equal("USB-IO2.0", plugin.UsbIoName);
            Assert.Equal(2, plugin.UsbIoVersion);
            // Activation writes the off mask to both ports, Port2 before Port1; with active-low
            // output, off is all ones.
            Assert.Equal(new[] { "USB-IO2.0 Port2: 11111111", "USB-IO2.0 Port1: 11111111" }, Pins());

            plugin = Start(null);
            Assert.False(plugin.CanUse);
            Assert.Contains("Error: Exposure: Cannot Find USB-IO.", host.Logs);
        }

        [Fact]
        public void Exposure_DrivesTheConfiguredBit_InvertedWhenActiveHighIsSavedAndRestarted()
        {
            var plugin = Start("USB-IO2.0");
            Pins();
            plugin.CurrentNum = 9;
            plugin.StartExposuring();
            plugin.StopExposuring();
            plugin.Inactivate();
            // CurrentNum 9 on USB-IO2.0 is bit 1 of the second port, printed as Port2: start pulls
            // that pin low to 11111101, and both stop and Inactivate write all ones.
            Assert.Equal(new[] { "USB-IO2.0 Port2: 11111101", "USB-IO2.0 Port2: 11111111", "USB-IO2.0 Port2: 11111111" }, Pins());

            plugin.IsActiveHigh = true;
            ConfigureWithOK(plugin);
            plugin = Start("USB-IO2.0");
            Pins();
            plugin.StartExposuring();
            plugin.StopExposuring();
            // After OK saves active high, the new plug-in keeps bit 9, and the pins are inverted,
            // so exposure raises the same pin to 00000010.
            Assert.Equal(new[] { "USB-IO2.0 Port2: 00000010", "USB-IO2.0 Port2: 00000000" }, Pins());
        }

        [Fact]
        public void ExposureOnAGivenBit_IgnoresCurrentNum()
        {
            var plugin = Start("USB-IO");
            plugin.CurrentNum = 9;
            Pins();
            // Bit 3 on USB-IO lies in Port0, so 11110111 shows that the given bit is used rather
            // than CurrentNum 9.
            plugin.StartExposuring(3);
            plugin.StopExposuring(3);
            Assert.Equal(new[] { "USB-IO Port0: 11110111", "USB-IO Port0: 11111111" }, Pins());
        }

        [Fact]
        public void WriteFailures_AreLogged_WithNoBoardOrAfterDispose()
        {
            var expected = new[] { "Error: Exposure: USB-IO Write Error Occured in StartExposure", "Error: Exposure: USB-IO Write Error Occured in StopExposure" };
            var plugin = Start(null);
            host.Logs.Clear();
            plugin.StartExposuring();
            plugin.StopExposuring();
            Assert.Equal(expected, host.Logs);

            plugin = Start("USB-IO2.0");
            // After Dispose, writes fail and log the same two errors as with no board attached.
            plugin.Dispose();
            host.Logs.Clear();
            plugin.StartExposuring(3);
            plugin.StopExposuring(3);
            Assert.Equal(expected, host.Logs);
        }

        [Fact]
        public void ConfigDialog_ListsTheBoardsBits_AndOKStoresTheChoice()
        {
            var plugin = Start("USB-IO");
            plugin.CurrentNum = 9;
            plugin.IsActiveHigh = true;
            using (var form = new FormConfig(plugin))
            {
                form.Show();
                var bits = (ComboBox)form.Controls["comboBoxParam"];
                Assert.Equal(12, bits.Items.Count);
                Assert.Equal("Port0 Bit0", bits.Items[0]);
                // CurrentNum 9 preselects the tenth entry, Port1 Bit1, out of the 12 listed for
                // USB-IO.
                Assert.Equal("Port1 Bit1", bits.SelectedItem);
                Assert.False(((CheckBox)form.Controls["checkBoxIsActiveLow"]).Checked);

                bits.SelectedIndex = 4;
                ((Button)form.Controls["buttonOK"]).PerformClick();
                // OK copies the chosen index to CurrentNum, and the unchanged checkbox leaves
                // IsActiveHigh true.
                Assert.Equal(4, plugin.CurrentNum);
                Assert.True(plugin.IsActiveHigh);
            }
        }
    }
}
