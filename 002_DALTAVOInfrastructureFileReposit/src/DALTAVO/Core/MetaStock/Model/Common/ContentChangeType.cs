namespace DALTAVO.Core.MetaStock.Model.Common
{
    /// <summary>
    /// How content changed.
    /// </summary>
    public enum ContentChangeType
    {
        /// <summary>
        /// The items are new.
        /// </summary>
        Add,

        /// <summary>
        /// The items replace ones with the same keys.
        /// </summary>
        Update,

        /// <summary>
        /// The items are gone.
        /// </summary>
        Remove
    }
}
