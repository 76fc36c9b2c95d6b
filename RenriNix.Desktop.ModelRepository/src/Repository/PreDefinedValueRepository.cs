/*
 * Reads and writes rows of dbo.PreDefinedValue through Dapper, and is exported to MEF as a shared
 * IPreDefinedValueRepository instance. Each method opens its own SqlConnection from the inherited
 * _connectionString and disposes it before returning, so no connection or transaction spans two
 * calls. Add and Update return the same object they were given.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace RenriNix.Desktop.ModelRepository.Repository
{
    [Export(typeof(IPreDefinedValueRepository))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PreDefinedValueRepository : RepositoryBase, IPreDefinedValueRepository
    {
        [ImportingConstructor]
        public PreDefinedValueRepository() : base()
        {
        }

        public List<PreDefinedValue> GetAll()
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var sql = @"SELECT * FROM dbo.PreDefinedValue";

                return connection.Query<PreDefinedValue>(sql).ToList();
            }
        }

        public List<PreDefinedValue> GetAllByType(string type)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var sql = @"SELECT * FROM dbo.PreDefinedValue WHERE ValueType = @ValueType";

                return connection.Query<PreDefinedValue>(sql, new { ValueType = type }).ToList();
            }
        }

        public PreDefinedValue GetById(int id)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var sql = @"SELECT * FROM dbo.PreDefinedValue WHERE Id = @Id";

                // QuerySingle throws when no row or more than one row matches, so an unknown id
                // surfaces as an exception rather than null.
                return connection.QuerySingle<PreDefinedValue>(sql, new { Id = id });
            }
        }

        public PreDefinedValue Add(PreDefinedValue preDefinedValue)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var sql = @"INSERT INTO dbo.PreDefinedValue
(ValueType, Code, Value)
OUTPUT Inserted.Id
VALUES
(@ValueType, @Code, @Value)";

                // OUTPUT Inserted.Id returns the Id the database assigned to the new row as a
                // one-row result, and it is written back onto the caller's own object, so the
                // argument is changed as well as returned.
                preDefinedValue.Id = connection.QuerySingle<int>(sql, new { preDefinedValue.ValueType, preDefinedValue.Code, preDefinedValue.Value });

                return preDefinedValue;
            }
        }

        public PreDefinedValue Update(PreDefinedValue preDefinedValue)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var sql = @"UPDATE dbo.PreDefinedValue SET ValueType = @ValueType, Code = @Code, Value = @Value WHERE Id = @Id";

                // The affected-row count is ignored, so an Id that matches no row still returns
                // the object without error.
                connection.Execute(sql, new { preDefinedValue.ValueType, preDefinedValue.Code, preDefinedValue.Value, preDefinedValue.Id });

                return preDefinedValue;
            }
        }

        public bool Delete(PreDefinedValue preDefinedValue)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var sql = @"DELETE FROM dbo.PreDefinedValue WHERE Id = @Id";

                // Only the argument's Id is used; the result is true when at least one row was
                // removed.
                return connection.Execute(sql, new { Id = preDefinedValue.Id }) > 0;
            }
        }
    }
}
