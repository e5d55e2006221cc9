// Stands in for Sharpnado.Shades' Initializer. The app draws no shadow, so all it needs is the
// logging switches the package's own log would follow.
namespace Sharpnado.Shades
{
    public static class Initializer
    {
        public static bool LoggerEnabled { get; private set; }

        public static bool DebugLogEnabled { get; private set; }

        public static void Initialize(bool loggerEnable, bool debugLogEnable = false)
        {
            LoggerEnabled = loggerEnable;
            DebugLogEnabled = debugLogEnable;
        }
    }
}
