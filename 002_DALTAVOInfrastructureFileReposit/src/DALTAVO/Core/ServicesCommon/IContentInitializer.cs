namespace DALTAVO.Core.ServicesCommon
{
    /// <summary>
    /// Starts the source of content.
    /// </summary>
    /// <typeparam name="TContent">Type of the content</typeparam>
    public interface IContentInitializer<TContent>
    {
        /// <summary>
        /// Starts the source, after which it reports changes.
        /// </summary>
        void Initialize();
    }
}
