// Stand-in of the point-of-sale host: the plain host's log, which keeps what the plug-in wrote.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Resto.Front.Api.StandIn
{
    public sealed class StandInLog : ILog
    {
        private readonly List<(string Level, string Text)> entries = new List<(string Level, string Text)>();

        /// <summary>Also write each entry to the console (off by default).</summary>
        public bool EchoToConsole { get; set; }

        /// <summary>What was logged so far; Level is "Info", "Warn" or "Error".</summary>
        public IReadOnlyList<(string Level, string Text)> Entries
        {
            get { lock (entries) return entries.ToList(); }
        }

        public void Info(string message) => Add("Info", message);
        public void InfoFormat(string format, params object[] args) => Add("Info", string.Format(CultureInfo.InvariantCulture, format, args));
        public void Warn(string message) => Add("Warn", message);
        public void Error(string message) => Add("Error", message);
        public void Error(string message, Exception exception) => Add("Error", message + Environment.NewLine + exception);

        private void Add(string level, string text)
        {
            lock (entries) entries.Add((level, text));
            if (EchoToConsole) Console.WriteLine(level + ": " + text);
        }
    }
}
