namespace DALTAVO.Core.PersistenceHelper
{
    /// <summary>
    /// Messages of the persistence helper.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Format of the message when a type cannot be resolved; {0} is its assembly-qualified name.
        /// </summary>
        public const string AssertAssemblyFailure = "The type '{0}' could not be resolved.";
    }
}
