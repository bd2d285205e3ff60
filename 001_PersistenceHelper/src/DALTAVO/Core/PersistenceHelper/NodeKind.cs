namespace DALTAVO.Core.PersistenceHelper
{
    /// <summary>
    /// The kinds of type description.
    /// </summary>
    internal enum NodeKind
    {
        /// <summary>
        /// A type of its own.
        /// </summary>
        Local,

        /// <summary>
        /// A type nested in another.
        /// </summary>
        Nested,

        /// <summary>
        /// A type passed by reference.
        /// </summary>
        ByRef,

        /// <summary>
        /// An array of a type.
        /// </summary>
        Array,

        /// <summary>
        /// A pointer to a type.
        /// </summary>
        Pointer
    }
}
