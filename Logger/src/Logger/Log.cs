/*
 * Buffers log calls in a static queue and writes them to log4net on a background thread. Each
 * public level method hands its arguments to FillQueue, which enqueues a LogMessage under the
 * queue's SyncRoot lock and starts a thread running ClearQueue if none is draining. ClearQueue
 * takes the same lock, empties the queue in order and passes each entry to LogMessage. LogMessage
 * builds the text from the method, note, exception chain, parameters and throw site, then writes
 * it at the matching level. RemoveOldLogs separately deletes files older than six months from the
 * rolling file appender's directory.
 */
using log4net;
using log4net.Appender;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Logger
{
    public class Log
    {
        /// <summary>
        /// Current log parameters
        /// </summary>
        private static ILog _log;

        /// <summary>
        /// Read and written only while holding its SyncRoot lock, in FillQueue and ClearQueue.
        /// </summary>
        static Queue<LogMessage> _logMsgQueue = new Queue<LogMessage>();

        /// <summary>
        /// Send log message to log
        /// </summary>
        /// <param name="method">Method info</param>
        /// <param name="note">Note</param>
        /// <param name="parameters">Parameters</param>
        /// <param name="logTypes">Type of log message</param>
        /// <param name="ex">Exception</param>
        private static void LogMessage(MethodBase method, string note, string parameters, LogTypes logTypes, Exception ex = null, string userName = null)
        {
            // A null user becomes empty, and a non-empty one gets a leading underscore, so "bob"
            // is added to the parameters as "\nUser = _bob". The default "" of the public methods
            // adds no User line.
            if (userName == null)
            {
                userName = "";
            }
            else
            {
                if (!string.IsNullOrEmpty(userName))
                {
                    userName = userName.Insert(0, "_");
                }
            }
            if (!string.IsNullOrWhiteSpace(userName))
            {
                parameters = parameters + "\nUser = " + userName;
            }
            // A null method gets empty names here, but the next two lines read
            // method.DeclaringType, so method must not be null. When called from the queue, that
            // exception is swallowed in ClearQueue.
            GetDataFromMethod(method, out string cName, out string mName);
            Type declareType = method.DeclaringType;
            // log4net returns a logger named after the declaring type, so output is attributed to
            // the caller's class.
            _log = LogManager.GetLogger(method.DeclaringType);
            string exceptionMessage = ex == null ? null : ex.Message;
            string paramCollectionsAsRawText = parameters;

            string expInnerMessage = "";
            
            // Walks the whole inner chain, joining messages with trailing spaces: inner "a"
            // wrapping inner "b" gives "a b ".
            if (ex != null && ex.InnerException != null)
            {
                for (Exception exceptionTemp = ex.InnerException; exceptionTemp != null; exceptionTemp = exceptionTemp.InnerException)
                    expInnerMessage = expInnerMessage + exceptionTemp.Message + " ";
            }

            StringBuilder strStack = new StringBuilder();

            if (ex != null)
            {
                // Frame 0 of an exception's trace is the throw site. With file info requested,
                // line and column read 0 when no symbols are available. Example output:
                // "Worker:Run;Line,Column 42,13".
                System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(ex, true);
                System.Diagnostics.StackFrame stackFrame = stackTrace.GetFrame(0);
                if (stackFrame != null)
                {
                    MethodBase methodBase = stackFrame.GetMethod();
                    if (methodBase != null)
                    {
                        int linenumber = stackFrame.GetFileLineNumber();
                        int columnNumber = stackFrame.GetFileColumnNumber();
                        strStack.AppendLine(string.Format("{0}:{1};Line,Column {2},{3}", methodBase.ReflectedType != null ? methodBase.ReflectedType.Name : string.Empty, methodBase.Name, linenumber, columnNumber));
                    }
                }
            }
            string stackTraceBuild = strStack.ToString();
            string noteToLog = "";

            if (note == null) note = "";
            // Each optional section is added only when it has text. For method Run in class Worker
            // with note " failed " and an exception "boom", the text is "Run(Worker) failed\r\n
            // Error text: boom".
            noteToLog = mName + (!string.IsNullOrEmpty(cName) ? "(" + cName + ")" : "") + " " + note.Trim()
            + (string.IsNullOrWhiteSpace(exceptionMessage) ? "" : "\r\n Error text: " + exceptionMessage)
            + (string.IsNullOrWhiteSpace(expInnerMessage) ? "" : "\r\n Inner error text: " + expInnerMessage)
            + (string.IsNullOrWhiteSpace(paramCollectionsAsRawText) ? "" : "\r\n Parameters: " + paramCollectionsAsRawText)
            + (string.IsNullOrEmpty(stackTraceBuild) ? "" : "\r\n StackTrace:" + strStack.ToString());

            // SaveLog is written at Info level. Any value outside the enum writes nothing.
            switch (logTypes)
            {
                case LogTypes.Info:
                    _log.Info(noteToLog, ex);
                    break;
                case LogTypes.Error:
                    _log.Error(noteToLog, ex);
                    break;
                case LogTypes.Fatal:
                    _log.Fatal(noteToLog, ex);
                    break;
                case LogTypes.Warn:
                    _log.Warn(noteToLog, ex);
                    break;
                case LogTypes.Debug:
                    _log.Debug(noteToLog, ex);
                    break;
                case LogTypes.SaveLog:
                    _log.Info(noteToLog, ex);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This first thread is never started; FillQueue replaces it with a new thread for each
        /// drain.
        /// </summary>
        static Thread _thread = new Thread(ClearQueue);
        /// <summary>
        /// Set only by FillQueue and reset only at the end of ClearQueue, both under the queue
        /// lock.
        /// </summary>
        static bool _clearing = false;

        private static void FillQueue(MethodBase method, string note, string parameters, LogTypes logTypes, Exception ex = null, string userName = null)
        {
            try
            {
                // Enqueueing and checking the flag under the same lock that ClearQueue holds until
                // it resets the flag means an entry is either taken by the running drain or starts
                // a new one, so no message is left waiting.
                lock (((ICollection)_logMsgQueue).SyncRoot)
                {
                    _logMsgQueue.Enqueue(new LogMessage() { Exception = ex, LogTypes = logTypes, Method = method, Note = note, Parameters = parameters, UserName = userName });

                    if (!_clearing)
                    {
                        _clearing = true;
                        _thread = new Thread(ClearQueue);
                        _thread.Start();
                    }
                }
            }
            catch (Exception exception)
            {
                // On failure the message is logged directly on the caller's thread, with FillQueue
                // itself as the method.
                LogMessage(MethodInfo.GetCurrentMethod(), "Error inserting message into log queue", "", LogTypes.Error, exception, userName);
            }
        }

        private static void ClearQueue()
        {
            // The lock is held for the whole drain, so callers of FillQueue wait until the queue
            // is empty, and entries are written in the order they were queued.
            lock (((ICollection)_logMsgQueue).SyncRoot)
            {
                while (_logMsgQueue.Count > 0)
                {
                    var msg = _logMsgQueue.Dequeue();
                    if (msg == null) continue;

                    // Per-message exceptions are discarded so one bad entry cannot stop the drain
                    // or leave the flag set.
                    try
                    {
                        LogMessage(msg.Method, msg.Note, msg.Parameters, msg.LogTypes, msg.Exception, msg.UserName);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                _clearing = false;
            }
        }

        /// <summary>
        /// Log error message
        /// </summary>
        /// <param name="method">Method info (use MethodInfo.GetCurrentMethod())</param>
        /// <param name="note">Note</param>
        /// <param name="parameters">Parameters as raw string</param>
        /// <param name="ex">Exception</param>
        public static void Error(MethodBase method, string note, string parameters = "", Exception ex = null, string userName = "")
        {
            // Returns as soon as the entry is queued; the text is written later on the drain
            // thread.
            FillQueue(method, note, parameters, LogTypes.Error, ex, userName);
        }

        public static void SaveLog(MethodBase method, string note, string parameters = "", Exception ex = null, string userName = "")
        {
            FillQueue(method, note, parameters, LogTypes.SaveLog, ex, userName);
        }

        public static void Debug(MethodBase method, string note, string parameters = "", Exception ex = null, string userName = "")
        {
            FillQueue(method, note, parameters, LogTypes.Debug, ex, userName);
        }

        public static void Info(MethodBase method, string note, string parameters = "", Exception ex = null, string userName = "")
        {
            FillQueue(method, note, parameters, LogTypes.Info, ex, userName);
        }

        public static void Warn(MethodBase method, string note, string parameters = "", Exception ex = null, string userName = "")
        {
            FillQueue(method, note, parameters, LogTypes.Warn, ex, userName);
        }

        public static void FatalError(MethodBase method, string note, string parameters = "", Exception ex = null, string userName = "")
        {
            FillQueue(method, note, parameters, LogTypes.Fatal, ex, userName);
        }

        /// <summary>
        /// Uses ReflectedType for the class name. A null method yields two empty strings rather
        /// than throwing.
        /// </summary>
        private static void GetDataFromMethod(MethodBase method, out string className, out string methodName)
        {
            if (method != null)
            {
                className = method.ReflectedType != null ? method.ReflectedType.Name : string.Empty;
                methodName = method.Name;
            }
            else
            {
                className = string.Empty;
                methodName = string.Empty;
            }
        }

        /// <summary>
        /// Unlike the overload above, this one does not check method for null. It also returns the
        /// namespace and the short assembly name.
        /// </summary>
        private static void GetDataFromMethod(MethodBase method, out string className, out string methodName, out string assemblyName, out string namespaceInfo)
        {
            className = method.ReflectedType != null ? method.ReflectedType.Name : string.Empty;
            namespaceInfo = method.ReflectedType != null ? method.ReflectedType.Namespace : string.Empty;
            methodName = method.Name;
            assemblyName = GetAssemblyNameFromAssmeblyFullName(method);
        }

        private static string GetAssemblyNameFromAssmeblyFullName(MethodBase method)
        {
            if (method.DeclaringType == null)
                return string.Empty;

            string assemblyName = method.DeclaringType.Assembly.FullName;

            if (!string.IsNullOrEmpty(assemblyName))
            {
                // An assembly full name has the form "Logger, Version=..., Culture=...,
                // PublicKeyToken=...", so the text before the first comma is the simple name.
                return assemblyName.Split(',').First();
            }

            return string.Empty;
        }

        /// <summary>
        /// The log types
        /// </summary>
        public enum LogTypes
        {
            /// <summary>
            /// The information log.
            /// </summary>
            Info,

            /// <summary>
            /// The error log.
            /// </summary>
            Error,

            /// <summary>
            /// The fatal error log.
            /// </summary>
            Fatal,

            /// <summary>
            /// The warn log.
            /// </summary>
            Warn,

            /// <summary>
            /// The debug log.
            /// </summary>
            Debug,

            /// <summary>
            /// Written at Info level by LogMessage.
            /// </summary>
            SaveLog
        }

        /// <summary>
        /// Returns true when every old file is deleted and false on any exception, after printing
        /// its message to the console.
        /// </summary>
        public static bool RemoveOldLogs(MethodBase method)
        {
            try
            {
                //Get info about log file directory and file names
                ILog log = LogManager.GetLogger(method.DeclaringType);

                var allAppenders = log.Logger.Repository.GetAppenders();

                // If no appender has this name, or it is not a FileAppender, this is null and the
                // next line throws, giving false.
                var fileAppender = allAppenders.FirstOrDefault(x => x.Name == "RollingLogFileAppender") as FileAppender;

                string logPathAndFileName = fileAppender.File;
                string dirPath = Path.GetDirectoryName(logPathAndFileName);

                //Get directory info on log directory
                DirectoryInfo directory = new DirectoryInfo(dirPath);
                // Every file in the log directory and all its subdirectories is checked, whatever
                // its name.
                FileInfo[] files = directory.GetFiles("*.*", SearchOption.AllDirectories);
                // The cutoff uses local time and file creation time, so a file created seven
                // months ago is deleted even if written to yesterday.
                DateTime oldDate = DateTime.Now.AddMonths(-6);
                List<FileInfo> oldFiles = files.Where(x => x.CreationTime < oldDate).ToList();
                int length = oldFiles.Count() - 1;

                //Delete all old log files
                for (; length >= 0; length--)
                {
                    // An exception on any file stops the loop, so older entries in the list stay
                    // in place and false is returned.
                    File.Delete(oldFiles[length].FullName);
                }

                return true;
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            catch
            {
                Console.WriteLine("RemoveOldLogs error");
                return false;
            }
        }
    }
}
