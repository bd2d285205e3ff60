namespace DALTAVO.Core.MetaStock.Model.ExpertAdvisor
{
    /// <summary>
    /// An expert advisor's key and name.
    /// </summary>
    public class ExpertInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpertInfo"/> class.
        /// </summary>
        /// <param name="key">Key of the expert</param>
        /// <param name="name">Name of the expert</param>
        public ExpertInfo(ushort key, string name)
        {
            this.Key = key;
            this.Name = name;
        }

        /// <summary>
        /// Gets the key of the expert.
        /// </summary>
        public ushort Key { get; private set; }

        /// <summary>
        /// Gets the name of the expert.
        /// </summary>
        public string Name { get; private set; }
    }
}
