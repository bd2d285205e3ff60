using System;
using System.Collections.Generic;

namespace DALTAVO.Core.MetaStock.Model.Common
{
    /// <summary>
    /// The items that changed, and how.
    /// </summary>
    /// <typeparam name="T">Type of the items</typeparam>
    public class ContentChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentChangedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="changedItems">Items that changed</param>
        /// <param name="changeType">How they changed</param>
        public ContentChangedEventArgs(IEnumerable<T> changedItems, ContentChangeType changeType)
        {
            this.ChangedItems = changedItems;
            this.ChangeType = changeType;
        }

        /// <summary>
        /// Gets the items that changed.
        /// </summary>
        public IEnumerable<T> ChangedItems { get; private set; }

        /// <summary>
        /// Gets how the items changed.
        /// </summary>
        public ContentChangeType ChangeType { get; private set; }
    }
}
