using System;

namespace DALTAVO.Core.Utilities.Logging
{
    /// <summary>
    /// Makes the loggers of the types that log.
    /// </summary>
    public class LoggerFactory
    {
        /// <summary>
        /// The factory in use.
        /// </summary>
        private static readonly LoggerFactory CurrentFactory = new LoggerFactory();

        /// <summary>
        /// Gets the factory in use.
        /// </summary>
        public static LoggerFactory Current
        {
            get
            {
                return CurrentFactory;
            }
        }

        /// <summary>
        /// Returns a logger for the given type.
        /// </summary>
        /// <param name="type">Type that logs</param>
        /// <returns>The logger</returns>
        public ILogger GetLogger(Type type)
        {
            return new StandardErrorLogger(type);
        }
    }
}
