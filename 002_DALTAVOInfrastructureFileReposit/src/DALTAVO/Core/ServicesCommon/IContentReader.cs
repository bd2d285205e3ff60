using System.Collections.Generic;

namespace DALTAVO.Core.ServicesCommon
{
    /// <summary>
    /// Reads content, all of it or one item by its key.
    /// </summary>
    /// <typeparam name="TKey">Type of the key</typeparam>
    /// <typeparam name="TContent">Type of the content</typeparam>
    public interface IContentReader<TKey, TContent>
    {
        /// <summary>
        /// Returns all of the content.
        /// </summary>
        IEnumerable<TContent> GetAllContent();

        /// <summary>
        /// Returns the item with the given key.
        /// </summary>
        TContent GetContent(TKey key);
    }
}
