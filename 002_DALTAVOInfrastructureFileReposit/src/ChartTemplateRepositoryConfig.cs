/*
 * Holds the chart template folder path and throws ArgumentException for a null or empty path, so
 * RepositoryPath is never null or empty after construction.
 */
using System;

namespace DALTAVO.Infrastructure.FileRepository
{
    public class ChartTemplateRepositoryConfig
    {       
        public ChartTemplateRepositoryConfig(string repositoryPath)
        {
            if(!string.IsNullOrEmpty(repositoryPath) )
            {
                this.repositoryPath = repositoryPath;
            }
            else
            {
                throw new ArgumentException("repositoryPath is null", nameof(repositoryPath));
            }            
        }

        public string RepositoryPath { get { return repositoryPath; } }

        readonly string repositoryPath;
    }
}
