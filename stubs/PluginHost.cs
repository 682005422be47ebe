// Stand-in for the iAG host program's plug-in contract (com.bridenia.iAG.PluginHost), which is not available here:
// only the members that the exposure-control plug-in implements or calls.
namespace com.bridenia.iAG.PluginHost
{
    public enum Loglevel { Info, Warn, Error }

    public interface IiAGPluginHost
    {
        bool IsLoggingEnable { get; }
        void Logging(Loglevel level, string message);
    }

    public interface IExposureControlPlugin
    {
        string Name { get; }
        string FullName { get; }
        string Explanation { get; }
        int InterfaceVersion { get; }
        string SettingInfo { get; }
        void Initialize(IiAGPluginHost host);
        void Activate();
        void Inactivate();
        void ShowConfig();
        void StartExposuring();
        void StopExposuring();
    }
}
