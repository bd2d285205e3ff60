namespace DALTAVO.Core.ServicesCommon
{
    /// <summary>
    /// Saves content.
    /// </summary>
    /// <typeparam name="TContent">Type of the content</typeparam>
    public interface IContentWriter<TContent>
    {
        /// <summary>
        /// Saves the item, adding it or replacing the one with the same key.
        /// </summary>
        void Save(TContent item);
    }
}
