/*
 * Removes a CustomerInfo row by Id with Dapper, opening a new SQL Server connection for each call,
 * and MEF exports one shared ICustomerInfoRepository instance.
 */
using System.ComponentModel.Composition;
using System.Data;
using Microsoft.Data.SqlClient;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;
using Dapper;

namespace RenriNix.Desktop.ModelRepository.Repository
{
    [Export(typeof(ICustomerInfoRepository)), PartCreationPolicy(CreationPolicy.Shared)]
    public class CustomerInfoRepository: RepositoryBase, ICustomerInfoRepository
    {
        [ImportingConstructor]
        public CustomerInfoRepository()
        {

        }

        public bool Delete(CustomerInfo ci)
        {
            using IDbConnection conn = new SqlConnection(_connectionString);
            var sql = "DELETE FROM dbo.CustomerInfo WHERE Id = @Id";
            // The result is true only when at least one row was deleted, and a null ci fails with
            // NullReferenceException at ci.Id.
            return conn.Execute(sql, new { Id = ci.Id }) > 0;
        }
    }
}
