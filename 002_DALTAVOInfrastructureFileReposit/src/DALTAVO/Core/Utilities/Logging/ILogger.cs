namespace DALTAVO.Core.Utilities.Logging
{
    /// <summary>
    /// Writes messages to a log.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs an error.
        /// </summary>
        void Error(string message);
    }
}
