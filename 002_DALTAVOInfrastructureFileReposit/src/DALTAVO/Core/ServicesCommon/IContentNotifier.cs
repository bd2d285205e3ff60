using System;

using DALTAVO.Core.MetaStock.Model.Common;

namespace DALTAVO.Core.ServicesCommon
{
    /// <summary>
    /// Tells when content changes.
    /// </summary>
    /// <typeparam name="TContent">Type of the content</typeparam>
    public interface IContentNotifier<TContent>
    {
        /// <summary>
        /// Raised when items are added, updated or removed.
        /// </summary>
        event EventHandler<ContentChangedEventArgs<TContent>> ContentUpdated;
    }
}
