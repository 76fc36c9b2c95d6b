/*
 * Supplies derived repositories with the DefaultConnection string, which is read from application
 * configuration each time a repository is constructed.
 */
using System.Configuration;
using Microsoft.Data.SqlClient;

namespace RenriNix.Desktop.ModelRepository.Repository
{
    public class RepositoryBase
    {
        private protected readonly string _connectionString;

        public RepositoryBase()
        {
            _connectionString = ConfigurationManager.ConnectionStrings["DefaultConnection"].ConnectionString;
        }
    }
}
