/*
 * Routes log messages to the Unity console and to daily files, and sets up the shared logger to
 * use that route. LogTargetUnityClient sends warnings and errors to Unity's console and writes
 * every level as a line "[type] message" under persistentDataPath/logs. UnityLogger initialises
 * Logger.Instance with this target in a static initializer, which runs once before the class is
 * first used, so Instance is already set up when read.
 */
using UnityEngine;
using System;

namespace TELRELIN.Debug.Loggers
{
    public class LogTargetUnityClient : ILogTarget
    {
        private readonly string LogsDirectoryPath = UnityEngine.Application.persistentDataPath + "/logs/";

        public LogTargetUnityClient()
        {

        }

        public void Notice(string message)
        {
            AddToConsole(message, "Notice");
            Write(message, "Notice");
        }

        public void Warning(string message)
        {
            UnityEngine.Debug.LogWarning(message);

            AddToConsole(message, "Warning");
            Write(message, "Warning");
        }

        public void Error(string message)
        {
            UnityEngine.Debug.LogError(message);

            AddToConsole(message, "Error");
            Write(message, "Error");
        }

        private void AddToConsole(string message, string type)
        {
        }

        private void Write(string message, string type)
        {
            if (System.IO.Directory.Exists(LogsDirectoryPath) == false)
            {
                System.IO.Directory.CreateDirectory(LogsDirectoryPath);
            }

            // One file per local day, named from a yyyyMMdd stamp; append mode keeps earlier lines
            // from the same day, and the writer is closed after each line.
            using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(LogsDirectoryPath + DateTime.Now.ToString("yyyyMMdd") + ".log", true))
            {
                streamWriter.WriteLine("[" + type + "] " + message);
            }
        }

    }

    public class UnityLogger
    {
        private static readonly Logger logger = InitializeLogger();

        private static Logger InitializeLogger()
        {
            Logger.Instance.Initialize(new LogTargetUnityClient());
            return Logger.Instance;
        }

        public static Logger Instance { get { return logger; } }
    }
}
