/*
 * Holds one queued log call's arguments until the background drain writes them.
 */
using System;
using System.Reflection;

namespace Logger
{
    public class LogMessage
    {
        public MethodBase Method { get; set; }
        public string Note { get; set; }
        public string Parameters { get; set; }
        public Log.LogTypes LogTypes { get; set; }
        public Exception Exception { get; set; }
        public string UserName { get; set; }
    }
}
