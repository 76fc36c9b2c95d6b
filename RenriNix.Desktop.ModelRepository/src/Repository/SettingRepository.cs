/*
 * Provides create, read, update and delete access to dbo.Setting rows through Dapper. Each method
 * opens and disposes its own SqlConnection using the connection string from RepositoryBase, so
 * calls share no state.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Dapper;
using Microsoft.Data.SqlClient;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;

namespace RenriNix.Desktop.ModelRepository.Repository
{
    [Export(typeof(ISettingRepository)), PartCreationPolicy(CreationPolicy.Shared)]
    public class SettingRepository : RepositoryBase, ISettingRepository
    {
        [ImportingConstructor]
        public SettingRepository()
        {

        }

        /// <summary>
        /// Returns all settings; an empty table gives an empty list.
        /// </summary>
        public List<Setting> GetAll()
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var query = "SELECT * FROM dbo.Setting";
                return connection.Query<Setting>(query).ToList();
            }
        }

        /// <summary>
        /// Inserts Name and Value and writes the database-generated Id back onto the passed object,
        /// so the caller can use the same instance for later Update or Delete calls.
        /// </summary>
        public void Insert(Setting setting)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var query = @"INSERT INTO dbo.Setting
(Name, Value)
OUTPUT Inserted.Id
VALUES
(@Name, @Value)";
                var id = connection.QuerySingle<int>(query, new
                {
                    setting.Name,
                    setting.Value,
                });

                setting.Id = id;
            }
        }

        /// <summary>
        /// Rows are matched by Id; when no row has that Id, nothing changes and no error is raised.
        /// </summary>
        public void Update(Setting setting)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var query = "UPDATE dbo.Setting SET Name = @Name, Value = @Value WHERE Id = @Id";
                connection.Execute(query, new
                {
                    setting.Name,
                    setting.Value,
                    setting.Id
                });
            }
        }

        public void Delete(int settingId)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var query = "DELETE FROM dbo.Setting WHERE Id = @Id";
                connection.Execute(query, new { Id = settingId });
            }
        }

        /// <summary>
        /// QuerySingle throws when no setting has this Id, so a missing Id surfaces as an exception
        /// rather than as a null result.
        /// </summary>
        public Setting GetById(int settingId)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var query = "SELECT * FROM dbo.Setting WHERE Id = @Id";
                return connection.QuerySingle<Setting>(query, new { Id = settingId });
            }
        }
    }
}
