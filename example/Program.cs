// Example host: does the iAG host program's part with the exposure-control plug-in.
// Arguments, in turn: "config" opens the configuration dialog, a number exposes for that many seconds.
using System;
using System.Threading;
using com.bridenia.iAG.IO.ExposureControlUSBIO;
using com.bridenia.iAG.PluginHost;

namespace ExposureControlHost
{
    /// <summary>
    /// Acts as the host the plug-in logs through: logging is always enabled, and each message is
    /// printed with its level.
    /// </summary>
    class Program : IiAGPluginHost
    {
        public bool IsLoggingEnable { get { return true; } }

        public void Logging(Loglevel level, string message)
        {
            Console.WriteLine("[{0}] {1}", level, message);
        }

        [STAThread]
        static void Main(string[] args)
        {
            IExposureControlPlugin plugin = new ExposureControlUSBIOv2();
            plugin.Initialize(new Program());
            plugin.Activate();
            Console.WriteLine("Plugin: {0} ({1}), interface {2}\n  {3}\n  Settings: {4}", plugin.Name, plugin.FullName, plugin.InterfaceVersion, plugin.Explanation, plugin.SettingInfo);

            try
            {
                foreach (string arg in args)
                {
                    if (arg == "config")
                    {
                        plugin.ShowConfig();
                        continue;
                    }
                    // A non-numeric argument makes int.Parse throw, which ends the loop; the
                    // finally block still inactivates and disposes the plug-in.
                    int seconds = int.Parse(arg);
                    plugin.StartExposuring();
                    // Seconds are turned into milliseconds: an argument of 5 sleeps 5000 ms
                    // between start and stop.
                    Thread.Sleep(seconds * 1000);
                    plugin.StopExposuring();
                }
            }
            finally
            {
                // Inactivate runs before the plug-in is disposed, both on a normal exit and after
                // an exception.
                plugin.Inactivate();
                ((IDisposable)plugin).Dispose();
            }
        }
    }
}
