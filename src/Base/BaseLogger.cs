using UnityEngine;

namespace Zero.Plugins.Base
{
    public static class BaseLogger
    {
        public static void Info(string format, params object[] args)
        {
            Debug.Log(LoggerStringFormat(format, args));
        }

        public static void Warning(string format, params object[] args)
        {
            Debug.LogWarning(LoggerStringFormat(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            Debug.LogError(LoggerStringFormat(format, args));
        }

        // With no args the text stays as it is: callers pass JSON and Java messages that hold braces.
        public static string LoggerStringFormat(string format, params object[] args)
        {
            if (null == args || args.Length == 0)
            {
                return format;
            }
            return string.Format(format, args);
        }
    }
}
