using System;

namespace DALTAVO.Core.Utilities.Logging
{
    /// <summary>
    /// Writes each message, with the type that it was made for, to standard error.
    /// </summary>
    internal class StandardErrorLogger : ILogger
    {
        /// <summary>
        /// Type that logs.
        /// </summary>
        private readonly Type type;

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardErrorLogger"/> class.
        /// </summary>
        /// <param name="type">Type that logs</param>
        public StandardErrorLogger(Type type)
        {
            this.type = type;
        }

        /// <see cref="ILogger.Error"/>
        public void Error(string message)
        {
            Console.Error.WriteLine("ERROR {0}: {1}", this.type.FullName, message);
        }
    }
}
