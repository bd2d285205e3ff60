namespace DALTAVO.Core.PersistenceHelper
{
    /// <summary>
    /// An item known by its name; the base of the type descriptions.
    /// </summary>
    internal class NamedItem
    {
        /// <summary>
        /// Name of the item
        /// </summary>
        private string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedItem"/> class.
        /// </summary>
        /// <param name="name">Name of the item</param>
        public NamedItem(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Gets or sets the name of the item.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }
    }
}
