namespace DALTAVO.Core.PersistenceHelper
{
    /// <summary>
    /// The kind of storage that a parsed signature describes.
    /// </summary>
    internal enum StorageKind
    {
    }
}
