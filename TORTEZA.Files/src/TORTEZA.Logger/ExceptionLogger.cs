/*
 * Wraps a log4net logger for one named component and prefixes error messages with a class and
 * method name. Every constructor call first makes sure the log4net repository of this assembly is
 * configured. A configuration made by the host is left alone. Otherwise a file appender is added
 * once, under a static lock, so concurrent constructors cannot add two appenders.
 */
using System;
using System.IO;
using System.Text;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository;

namespace TORTEZA.Logger
{
    /// <summary>Readers' log file, via log4net; if the host has not configured log4net,
    /// configures once a file appender to TORTEZA_Logs/NSFReader.log in the application folder.</summary>
    public class ExceptionLogger
    {
        private static readonly object m_objConfigLock = new object();
        private readonly ILog m_objLog;

        /// <summary>Logger named after the class or component that logs.</summary>
        public ExceptionLogger(string p_strName)
        {
            // Runs on every construction; once the repository is configured it returns at once
            // through the Configured check.
            ConfigureDefault();
            m_objLog = LogManager.GetLogger(typeof(ExceptionLogger).Assembly, p_strName);
        }

        private static void ConfigureDefault()
        {
            lock (m_objConfigLock)
            {
                // This is the repository tied to this assembly, the same one GetLogger uses below,
                // so the check and the logger refer to one configuration.
                ILoggerRepository l_objRepository = LogManager.GetRepository(typeof(ExceptionLogger).Assembly);
                if (l_objRepository.Configured)
                {
                    return;
                }
                PatternLayout l_objLayout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
                l_objLayout.ActivateOptions();
                FileAppender l_objAppender = new FileAppender();
                l_objAppender.File = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TORTEZA_Logs"), "NSFReader.log");
                l_objAppender.AppendToFile = true;
                l_objAppender.Encoding = new UTF8Encoding(false);
                // MinimalLock keeps the file open only while writing, so other processes can open
                // the log between writes.
                l_objAppender.LockingModel = new FileAppender.MinimalLock();
                l_objAppender.Layout = l_objLayout;
                l_objAppender.ActivateOptions();
                // BasicConfigurator marks the repository as configured, which makes every later
                // ConfigureDefault call return early.
                BasicConfigurator.Configure(l_objRepository, l_objAppender);
            }
        }

        public void LogError(string p_strClassName, string p_strMethodName, Exception p_objException)
        {
            // A null exception leaves the text after ': ' empty and is passed on to log4net as
            // null.
            m_objLog.Error(p_strClassName + " " + p_strMethodName + ": " + (p_objException == null ? "" : p_objException.Message), p_objException);
        }

        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage)
        {
            m_objLog.Error(p_strClassName + " " + p_strMethodName + ": " + p_strMessage);
        }

        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage, Exception p_objException)
        {
            m_objLog.Error(p_strClassName + " " + p_strMethodName + ": " + p_strMessage, p_objException);
        }

        public void LogDebug(string p_strMessage)
        {
            m_objLog.Debug(p_strMessage);
        }

        public void LogInformation(string p_strMessage)
        {
            m_objLog.Info(p_strMessage);
        }
    }
}
