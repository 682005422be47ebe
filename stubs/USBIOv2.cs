// Stand-in for the maker's USB-IO driver (com.bridenia.IO.USBIOV2) and the USB-IO / USB-IO2.0 board behind it,
// which these machines lack. The environment variable USBIO_DEVICE names the attached board ("USB-IO" or
// "USB-IO2.0"); each write prints the port's pins, bit 7 first.
using System;

namespace com.bridenia.IO.USBIOV2
{
    public class USBIOv2 : IDisposable
    {
        //! the board that usbOut writes to, null when none is open
        private static USBIOv2 openBoard;
        private bool isActiveHigh;

        public string UsbioName { get; private set; } = "";
        public int UsbioVersion { get; private set; }
        public bool CanUse { get { return UsbioVersion != 0; } }

        public void init(bool isActiveHigh)
        {
            string device = Environment.GetEnvironmentVariable("USBIO_DEVICE");
            UsbioVersion = device == "USB-IO" ? 1 : device == "USB-IO2.0" ? 2 : 0;
            UsbioName = CanUse ? device : "";
            this.isActiveHigh = isActiveHigh;
            openBoard = CanUse ? this : null;
        }

        public static bool usbOut(int port, byte value)
        {
            USBIOv2 board = openBoard;
            if (board == null)
                return false;
            // active-low masks are written; with active high the pins show their inverse
            byte pins = board.isActiveHigh ? (byte)~value : value;
            // USB-IO names its ports 0 and 1, USB-IO2.0 names them 1 and 2
            Console.WriteLine("{0} Port{1}: {2}", board.UsbioName, port + board.UsbioVersion - 1, Convert.ToString(pins, 2).PadLeft(8, '0'));
            return true;
        }

        public void Dispose()
        {
            if (openBoard == this)
                openBoard = null;
        }
    }
}
