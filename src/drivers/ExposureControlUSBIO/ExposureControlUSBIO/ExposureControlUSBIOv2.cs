/*
 * Drives exposure control for the plugin host by writing bytes to a USB-IO device through USBIOv2.
 * Initialize must run first. It stores the host used for logging and loads settings, importing a
 * previous version's user settings once. It then initialises the device with the active-high flag
 * and, if the device is usable, writes the all-off value to ports 1 and 0. Start and stop calls
 * pick a port and a byte from two tables by parameter index, retry a failed write once and log a
 * second failure. ShowConfig hands this object to FormConfig, which edits CurrentNum and
 * IsActiveHigh, and then persists them.
 */
using System;
using System.Linq;
using com.bridenia.iAG.PluginHost;
using com.bridenia.IO.USBIOV2;

namespace com.bridenia.iAG.IO.ExposureControlUSBIO
{
    public class ExposureControlUSBIOv2 : IExposureControlPlugin, IDisposable
    {
        #region plugin member

        #region private fields
        
        //! ポート番号
        private int[] portArray = new int[] { 0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1 };
        //! 各パラメータに応じた書き込み値の配列
        private int[] writeValueArray = new int[] { 0xfe, 0xfd, 0xfb, 0xf7, 0xef, 0xdf, 0xbf, 0x7f, 0xfe, 0xfd, 0xfb, 0xf7 };
        //USBIOの名前
        private string usbIoName = "";
        //lock用
        private static object syncObject = new object();

        #endregion
        #region private const
        //! プラグイン名
        private const string PLUGIN_NAME = "USB-IOv2";
        //! バージョン番号
        private const string VERSION_STRING = "0.9.6";
        //! BITポートを全てオフに
        private const int USBIO_ALL_OFF = 0xff;
        //! portNum
        private const int PORT0 = 0;
        //! portNum
        private const int PORT1 = 1;
        #endregion
        #endregion

        #region exposureControlPlugin members
        /// <summary>
        /// 全般情報の取得
        /// </summary>
        public string Explanation
        {
            get { return "This plugin provides ExposureControl Function by USB-IO."; }
        }
        /// <summary>
        /// デバイスのフルバージョン情報の表示
        /// 付加情報には、バージョン情報情報、日付情報等が考えられる
        /// </summary>
        public string FullName
        {
            get { return "USB-IOv2 " + VERSION_STRING; }
        }
        /// <summary>
        /// 非アクティブ化
        /// 分離してはいけないリソースを保持するのは、ここで解放する。
        /// </summary>
        public void Inactivate()
        {
            // Writes the all-off value only to the port of the current index; a failed write is
            // logged, not thrown, so inactivation always completes.
            StopExposuring();  // 確実にLOWにしておく

            if (isLoggingEnable)
                pluginHost.Logging(Loglevel.Info, "iAG ExposureControl Plugin for USB-IO is inactivated.");
        }
        /// <summary>
        /// アクティブ化
        /// </summary>
        public void Activate()
        {
            // ロギング有効かをチェック（高速化のためキャッシュ）
            isLoggingEnable = pluginHost.IsLoggingEnable;

            if (isLoggingEnable)
                pluginHost.Logging(Loglevel.Info, "iAG ExposureControl Plugin for USB-IO is activated.");
        }
        /// <summary>
        /// 初期化。
        /// アプリケーション起動時に呼ばれる。
        /// 分離してよいリソースを保持するものはここで初期化。
        /// </summary>
        public void Initialize(IiAGPluginHost _host)
        {
            // ポインタを保存
            pluginHost = _host;

            // ロギング有効かをチェック（高速化のためキャッシュ）
            isLoggingEnable = pluginHost.IsLoggingEnable;
            //設定情報のアップグレード
            if (Properties.Settings.Default.IsDoneUpdated == false)
            {
                // Upgrade copies user settings saved by a previous version into the current one.
                // They are then loaded, and IsDoneUpdated is set so this branch runs only once.
                Properties.Settings.Default.Upgrade();
                loadConfig();
                Properties.Settings.Default.IsDoneUpdated = true;
                saveConfig();
                Properties.Settings.Default.Save();
                if (isLoggingEnable)
                    pluginHost.Logging(Loglevel.Info, "iAG ExposureControl Plugin for USB-IO:User config data is imported from previous version if exists.");
            }
            else
            {
                loadConfig();
            }

            //USB-IO初期化
            usbioV2 = new USBIOv2();
            // The active-high flag is consumed only here, so a later change through IsActiveHigh
            // does not reach the device until Initialize runs again; FormConfig asks for a restart
            // for that reason.
            usbioV2.init(isActiveHigh);
            //USBIOバージョンを取得
            usbIoVersion = usbioV2.UsbioVersion;
            usbIoName = usbioV2.UsbioName;
            //ちゃんと使えるかをチェック
            if (usbioV2.CanUse == false)
            {
                //USB-IO使えないのでfalse
                canUse = false;
                if (isLoggingEnable)
                    pluginHost.Logging(Loglevel.Error, "Exposure: Cannot Find USB-IO.");
            }
            else
            {
                canUse = true;
                //USB-IO初期Low出力
                usbioCurrentValue = USBIO_ALL_OFF;//0xff;
                // Both ports start at the all-off value 0xff, port 1 first and port 0 after a 100
                // ms pause; usbioCurrentValue records this byte.
                USBIOv2.usbOut(PORT1, usbioCurrentValue);
                System.Threading.Thread.Sleep(100);
                USBIOv2.usbOut(PORT0, usbioCurrentValue);
            }
        }
        /// <summary>
        /// 使用可能なインターフェースのバージョン番号
        /// </summary>
        public int InterfaceVersion
        {
            get { return 1; }
        }
        /// <summary>
        /// プラグインの名前
        /// </summary>
        public string Name
        {
            get { return PLUGIN_NAME; }
        }
        /// <summary>
        /// 設定情報タブで表示する設定情報
        /// </summary>
        public string SettingInfo
        {
            get { return ""; }
        }
        /// <summary>
        /// 設定ダイアログの表示
        /// </summary>
        public void ShowConfig()
        {
            // ShowDialog blocks until the form closes; saveConfig then persists CurrentNum and
            // IsActiveHigh as they stand, whether or not OK changed them.
            FormConfig fc = new FormConfig(this);
            fc.ShowDialog();
            saveConfig();
        }
        /// <summary>
        /// 露光開始
        /// </summary>
        public void StartExposuring()
        {
            // Example: with currentNum 9 this writes writeValueArray[9], 0xfd, to portArray[9],
            // port 1. An index outside 0–11 throws IndexOutOfRangeException. A second failed write
            // is only logged, so callers get no signal.
            bool isSucsess = USBIOv2.usbOut(portArray[this.currentNum], (byte)writeValueArray[this.currentNum]);
            if (!isSucsess)
            {
                //なんか書き込み失敗したので、もう一回リトライ
                isSucsess = USBIOv2.usbOut(portArray[this.currentNum], (byte)writeValueArray[this.currentNum]);
                if (!isSucsess)
                {
                    if (isLoggingEnable)
                        //2回連続で失敗したら、ログだけ出す
                        pluginHost.Logging(Loglevel.Error, "Exposure: USB-IO Write Error Occured in StartExposure");
                }
            }
        }
        /// <summary>
        /// 露光開始
        /// </summary>
        /// <param name="_currentNum">露光タイプ指定</param>
        public void StartExposuring(int _currentNum)
        {
            // Same as the parameterless overload but uses the given index and leaves currentNum
            // unchanged; FormConfig's TEST button uses it to try an unsaved choice.
            bool isSucsess = USBIOv2.usbOut(portArray[_currentNum], (byte)writeValueArray[_currentNum]);
            if (!isSucsess)
            {
                //なんか書き込み失敗したので、もう一回リトライ
                isSucsess = USBIOv2.usbOut(portArray[_currentNum], (byte)writeValueArray[_currentNum]);
                if (!isSucsess)
                {
                    if (isLoggingEnable)
                        //2回連続で失敗したら、ログだけ出す
                        pluginHost.Logging(Loglevel.Error, "Exposure: USB-IO Write Error Occured in StartExposure");
                }
            }
        }
        /// <summary>
        /// 露光終了
        /// </summary>
        public void StopExposuring()
        {
            // Only the port of the current index is set to 0xff and the other port keeps its last
            // value; for example, currentNum 3 writes 0xff to port 0.
            bool isSucsess = USBIOv2.usbOut(portArray[this.currentNum], USBIO_ALL_OFF);
            if (!isSucsess)
            {
                //なんか書き込み失敗したので、もう一回リトライ
                isSucsess = USBIOv2.usbOut(portArray[this.currentNum], USBIO_ALL_OFF);
                if (!isSucsess)
                {
                    if (isLoggingEnable)
                        //2回連続で失敗したら、ログだけ出す
                        pluginHost.Logging(Loglevel.Error, "Exposure: USB-IO Write Error Occured in StopExposure");
                }
            }
        }
        /// <summary>
        /// 露光終了
        /// </summary>
        /// <param name="_currentNum">露光タイプ指定</param>
        public void StopExposuring(int _currentNum)
        {
            bool isSucsess = USBIOv2.usbOut(portArray[_currentNum], USBIO_ALL_OFF);
            if (!isSucsess)
            {
                //なんか書き込み失敗したので、もう一回リトライ
                isSucsess = USBIOv2.usbOut(portArray[_currentNum], USBIO_ALL_OFF);
                if (!isSucsess)
                {
                    if (isLoggingEnable)
                        //2回連続で失敗したら、ログだけ出す
                        pluginHost.Logging(Loglevel.Error, "Exposure: USB-IO Write Error Occured in StopExposure");
                }
            }
        }
        /// <summary>
        /// デバイスの解放。
        /// Application.Exitで呼ばれる
        /// </summary>
        public void Dispose()
        {
            // The device is disposed only when it reported itself usable; any exception is caught
            // and, when logging is on, logged as a warning instead of propagating.
            try
            {
                if (usbioV2.CanUse)
                    usbioV2.Dispose();
            }
            catch
            {
                if (isLoggingEnable)
                    pluginHost.Logging(Loglevel.Warn, "Exposure: USB-IO Disposing is failed.");
            }
        }
        #endregion
        #region private methods
        /// <summary>
        /// 設定ロード
        /// </summary>
        private void loadConfig()
        {
            // The settings default to 0 for ParamNum and false for IsActiveHigh. ParamNum is not
            // range-checked here, so a stored value above 11 fails later when indexing the port
            // tables.
            currentNum = Properties.Settings.Default.ParamNum;
            isActiveHigh = Properties.Settings.Default.IsActiveHigh;
        }
        /// <summary>
        /// 設定保存
        /// </summary>
        private void saveConfig()
        {
            // Saves at once, so both Initialize's first-run branch and ShowConfig persist to user
            // settings right away.
            Properties.Settings.Default.ParamNum = currentNum;
            Properties.Settings.Default.IsActiveHigh = isActiveHigh;
            Properties.Settings.Default.Save();
        }
        #endregion
        #region private fields
 
        //! 現在のパラメータ番号
        private int currentNum = 0;
        //! 使用可能| 不可能FALSE:使用不可
        private bool canUse = false;
        /// <summary>
        /// isActiveHigh, isLoggingEnable, pluginHost and usbioCurrentValue are static and shared by
        /// every instance; Initialize on one instance replaces the host and flags for all.
        /// </summary>
        private static bool isActiveHigh = false;
        private static bool isLoggingEnable;
        private static volatile byte usbioCurrentValue = USBIO_ALL_OFF;
        //! インスタンス化したUSB-IOのハンドル
        private USBIOv2 usbioV2;
        private int usbIoVersion = 0;
        private static IiAGPluginHost pluginHost;

        #endregion
        #region private properties
        /// <summary>
        /// 現在のパラメータ
        /// </summary>
        public int CurrentNum
        {
            get { return currentNum; }
            set { currentNum = value; }
        }
        /// <summary>
        /// 使用可能フラグ
        /// </summary>
        public bool CanUse
        {
            // False until Initialize finds a usable device; nothing else sets it.
            get { return canUse; }
        }
        #endregion
        #region public properties
        public int UsbIoVersion
        {
            get { return usbIoVersion; }
        }
        public string UsbIoName
        {
            get { return usbIoName; }
        }
        /// <summary>
        /// Active Highかどうかのフラグ
        /// </summary>
        public bool IsActiveHigh
        {
            get { return isActiveHigh; }
            set { isActiveHigh = value; }
        }
        #endregion
    }
}
