namespace DALTAVO.Core.PersistenceHelper
{
    /// <summary>
    /// Strings used to build and guard type descriptions.
    /// </summary>
    internal static class InfrastructureStrings
    {
        /// <summary>
        /// Separates a type's name from its assembly's name in an assembly-qualified name.
        /// </summary>
        public const string AssemblyNameSuffix = ", ";

        /// <summary>
        /// Suffix of an array type's name.
        /// </summary>
        public const string ArrayTypeNameSuffix = "[]";

        /// <summary>
        /// Suffix of a pointer type's name.
        /// </summary>
        public const string PointerTypeNameSuffix = "*";

        /// <summary>
        /// Message when the name of a wrapped type description is set.
        /// </summary>
        public const string CannotSetWrappedTypeName = "The name of a wrapped type description cannot be set.";
    }
}
