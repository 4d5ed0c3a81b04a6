/*
 * Forwards log calls by reflection to a logger object whose concrete type is not referenced here.
 * The object only has to implement an interface named brataza.ReportIssue.IAppLogger and expose
 * public Debug, Error, Log, Tedius and Warn methods. The constructor resolves each method once and
 * throws if one is missing. Each call then invokes the cached method with content and tag and logs
 * any failure through Logger.Error under the tag "general.rs" instead of throwing.
 */
using System;
using System.Reflection;

namespace brataza.ReportIssue.Helper
{
    //Those methods actually are located in app code. This wrapper class is used as proxy.
    //The reason to wrap it is to avoid to use dynamic which C# 4.0 is unlikely to work with all devices
    internal class AppLoggerWrapper : IAppLogger
    {
        private object _logger;

        private MethodInfo _methodDebug;
        private MethodInfo _methodError;
        private MethodInfo _methodLog;
        private MethodInfo _methodTedius;
        private MethodInfo _methodWarn;

        /// <summary>
        /// GetInterface matches by full name string, not type identity, so the interface may come
        /// from any loaded assembly; GetMethod looks up by name alone, so each method must be
        /// unique by name on the target or GetMethod throws AmbiguousMatchException.
        /// </summary>
        public AppLoggerWrapper(object logger)
        {
            _logger = logger;

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            Type logger_type = logger.GetType();
            if (logger_type.GetInterface("brataza.ReportIssue.IAppLogger") == null)
            {
                throw new ArgumentException("Not driven from IAppLogger");
            }

            _methodDebug = logger_type.GetMethod("Debug");
            if (_methodDebug == null)
            {
                throw new ArgumentException("AppLoggerWrapper is not correct, missing Debug");
            }

            _methodError = logger_type.GetMethod("Error");
            if (_methodError == null)
            {
                throw new ArgumentException("AppLoggerWrapper is not correct, missing Error");
            }

            _methodLog = logger_type.GetMethod("Log");
            if (_methodLog == null)
            {
                throw new ArgumentException("AppLoggerWrapper is not correct, missing Log");
            }

            _methodTedius = logger_type.GetMethod("Tedius");
            if (_methodTedius == null)
            {
                throw new ArgumentException("AppLoggerWrapper is not correct, missing Tedius");
            }

            _methodWarn = logger_type.GetMethod("Warn");
            if (_methodWarn == null)
            {
                throw new ArgumentException("AppLoggerWrapper is not correct, missing Warn");
            }

        }

        public void Debug(string content, string tag)
        {
            // Never null after construction, because the constructor throws when any method is
            // missing.
            if (_methodDebug != null)
            {
                try
                {
                    // Arguments go as content then tag, so the target must take two parameters in
                    // that order; an exception inside the target arrives wrapped in
                    // TargetInvocationException and is logged, not rethrown.
                    _methodDebug.Invoke(_logger, new object[] { content, tag });
                }
                catch (Exception ex)
                {
                    Logger.Error("Fail to call Debug " + ex.ToString(), "general.rs");
                }
            }
        }

        public void Error(string content, string tag)
        {
            if (_methodError != null)
            {
                try
                {
                    _methodError.Invoke(_logger, new object[] { content, tag });
                }
                catch (Exception ex)
                {
                    Logger.Error("Fail to call Error " + ex.ToString(), "general.rs");
                }
            }
        }

        public void Log(string content, string tag)
        {
            if (_methodLog != null)
            {
                try
                {
                    _methodLog.Invoke(_logger, new object[] { content, tag });
                }
                catch (Exception ex)
                {
                    Logger.Error("Fail to call Log " + ex.ToString(), "general.rs");
                }
            }
        }

        public void Tedius(string content, string tag)
        {
            if (_methodTedius != null)
            {
                try
                {
                    _methodTedius.Invoke(_logger, new object[] { content, tag });
                }
                catch (Exception ex)
                {
                    Logger.Error("Fail to call Tedius " + ex.ToString(), "general.rs");
                }
            }
        }

        public void Warn(string content, string tag)
        {
            if (_methodWarn != null)
            {
                try
                {
                    _methodWarn.Invoke(_logger, new object[] { content, tag });
                }
                catch (Exception ex)
                {
                    Logger.Error("Fail to call Warn " + ex.ToString(), "general.rs");
                }
            }
        }
    }
}
