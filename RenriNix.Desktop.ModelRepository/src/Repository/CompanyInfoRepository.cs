/*
 * Deletes a CompanyInfo row by Id through Dapper on a per-call SQL Server connection, and MEF
 * exports one shared instance as ICompanyInfoRepository.
 */
using System.ComponentModel.Composition;
using System.Data;
using Microsoft.Data.SqlClient;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;
using Dapper;

namespace RenriNix.Desktop.ModelRepository.Repository
{
    [Export(typeof(ICompanyInfoRepository)), PartCreationPolicy(CreationPolicy.Shared)]
    public class CompanyInfoRepository : RepositoryBase, ICompanyInfoRepository
    {
        [ImportingConstructor]
        public CompanyInfoRepository()
        {

        }

        public bool Delete(CompanyInfo ci)
        {
            using IDbConnection conn = new SqlConnection(_connectionString);
            var sql = "DELETE FROM dbo.CompanyInfo WHERE Id = @Id";
            // Execute returns the number of affected rows, so false means no row had that Id; a
            // null ci throws before any query is sent.
            return conn.Execute(sql, new { Id = ci.Id }) > 0;
        }
    }
}
