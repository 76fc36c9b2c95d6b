/*
 * Reads the whole City and District tables into lists via Dapper. Each call opens its own SQL
 * Server connection from the inherited _connectionString, and MEF shares one exported instance per
 * container.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using Dapper;
using Microsoft.Data.SqlClient;
using System.Linq;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;

namespace RenriNix.Desktop.ModelRepository.Repository
{
    [Export(typeof(IApplicationRepository)), PartCreationPolicy(CreationPolicy.Shared)]
    public class ApplicationRepository: RepositoryBase, IApplicationRepository
    {
        [ImportingConstructor]
        public ApplicationRepository()
        {

        }

        public List<City> GetCityList()
        {
            using IDbConnection conn = new SqlConnection(_connectionString);
            var sql = "SELECT * FROM dbo.City";
            
            // Dapper maps result columns to City properties by name, and ToList buffers every row
            // before the using declaration disposes the connection.
            return conn.Query<City>(sql).ToList();
        }

        public List<District> GetDistrictList()
        {
            using IDbConnection conn = new SqlConnection(_connectionString);
            var sql = "SELECT * FROM dbo.District";
            return conn.Query<District>(sql).ToList();
        }
    }
}
