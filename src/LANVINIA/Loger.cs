using System;
using System.IO;

namespace LANVINIA
{
    /// <summary>
    /// 把日志逐行追加到 Loger.log
    /// </summary>
    public class Loger : ILoger
    {
        public static Loger Instance { get; } = new Loger();

        public void Warn(string str, object msg = null) => Write("WARN", str, msg);
        public void Info(string str, object msg = null) => Write("INFO", str, msg);
        public void Debug(string str, object msg = null) => Write("DEBUG", str, msg);
        public void Error(string str, object msg = null) => Write("ERROR", str, msg);

        private void Write(string level, string str, object msg)
        {
            // The lock keeps lines written by this instance from interleaving.
            lock (this)
            {
                // The relative path writes into the current directory, so tests that switch to a
                // temp folder find Loger.log there. A null msg leaves a trailing space. Times are
                // local.
                File.AppendAllText("Loger.log", $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {str} {msg}{Environment.NewLine}");
            }
        }
    }

    public static class CusStackTrace
    {
        /// <summary>
        /// 调用者的方法名, 由近及远
        /// </summary>
        public static string GetStackTraceModelName()
        {
            // StackTrace(1) skips this method, so the first name is its caller. GetFrames can
            // return null, so an empty array stands in.
            var frames = new System.Diagnostics.StackTrace(1).GetFrames() ?? new System.Diagnostics.StackFrame[0];
            return string.Join(" <- ", Array.ConvertAll(frames, f => f.GetMethod()?.Name));
        }
    }

    public static class Ini
    {
        /// <summary>
        /// 读普通 INI 文件 ([section] 与 key=value) 的一个值, 没有时返回 def
        /// </summary>
        public static string INIGetStringValue(string path, string section, string key, string def)
        {
            // The first matching key in the section wins. Section and key compare
            // case-sensitively. A null section matches keys that appear before any header.
            if (!File.Exists(path)) return def;
            string current = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) current = line.Substring(1, line.Length - 2).Trim();
                else if (current == section && line.IndexOf('=') > 0 && line.Substring(0, line.IndexOf('=')).Trim() == key)
                    return line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return def;
        }
    }
}
