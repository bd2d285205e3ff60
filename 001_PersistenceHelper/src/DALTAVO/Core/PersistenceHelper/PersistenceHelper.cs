namespace DALTAVO.Core.PersistenceHelper
{
    using System;

    /// <summary>
    /// Static class that contains an instance of a class that implements IPersitenceHelper so that we can have singleton access
    /// to persisting values for the services that need it.
    /// </summary>
    public class PersistenceHelper
    {
        /// <summary>
        /// Static singleton-ized instance of the class that implements IPersistenceHelper
        /// </summary>
        private static IPersistenceHelper instance;

        /// <summary>
        /// Constructor that initalizes the instance to operate on.
        /// </summary>
        /// <param name="instance">Instance of the class that implements IPersistenceHelper</param>
        public PersistenceHelper(IPersistenceHelper instance)
        {
            PersistenceHelper.instance = instance;
        }

        /// <summary>
        /// Gets the static singleton instance of the class for this session.
        /// </summary>
        public static IPersistenceHelper Instance
        {
            get
            {
                if (instance != null)
                {
                    return instance;
                }

                throw new ApplicationException("PersistenceHelper instance has not been initialized");
            }
        }
    }
}
