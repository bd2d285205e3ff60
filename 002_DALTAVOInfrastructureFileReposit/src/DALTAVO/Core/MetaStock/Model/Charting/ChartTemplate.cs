namespace DALTAVO.Core.MetaStock.Model.Charting
{
    /// <summary>
    /// A chart template, known by the path of its template file.
    /// </summary>
    public class ChartTemplate
    {
        /// <summary>
        /// The built-in template, which has no file and so no key.
        /// </summary>
        private static readonly ChartTemplate DefaultTemplate = new ChartTemplate(null);

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartTemplate"/> class.
        /// </summary>
        /// <param name="key">Path of the template file</param>
        public ChartTemplate(string key)
        {
            this.Key = key;
        }

        /// <summary>
        /// Gets the built-in template.
        /// </summary>
        public static ChartTemplate Default
        {
            get
            {
                return DefaultTemplate;
            }
        }

        /// <summary>
        /// Gets the path of the template file.
        /// </summary>
        public string Key { get; private set; }
    }
}
