/*
 * Reads and writes canal records, their detail entries and their sensor readings in SQL Server
 * tables through Dapper. Each method opens its own connection from the inherited
 * _connectionString, runs one parameterized statement or a short series of them, and maps the rows
 * to model objects, so no connection or transaction is held between calls. Detail and sensor rows
 * are linked to a canal by its integer Id, not by its Guid CanalId. Inserts read the new identity
 * back through OUTPUT Inserted.Id and write it onto the object that was passed in.
 */
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.Data.SqlClient;
using System.Linq;
using Dapper;


namespace RenriNix.Desktop.ModelRepository.Repository
{
    /// <summary>
    /// MEF exports this under ICanalRepository, and the Shared policy gives every importer the same
    /// instance.
    /// </summary>
    [Export(typeof(ICanalRepository))]
    [PartCreationPolicy(CreationPolicy.Shared) ]
    public class CanalRepository : RepositoryBase,ICanalRepository
    {
        [ImportingConstructor]
        public CanalRepository()
        {
        }
        /// <summary>
        /// Returns every canal of the project with its CanalDetail list filled in. This takes one
        /// query for the canals plus one more query per canal, all on the same connection, so 5
        /// canals cost 6 round trips.
        /// </summary>
        public List<Canal> GetAllByProjectId(int projectId)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = "SELECT * FROM dbo.Canal s WHERE s.ProjectId = @ProjectId";
                // ToList materializes the canals before the loop, so the later queries on the same
                // connection do not overlap an open reader.
                var data = connection.Query<Canal>(statement, new { ProjectId = projectId }).ToList();
                foreach (var canal in data)
                {
                    string statementCanalDetail = "SELECT * FROM dbo.CanalDetail s WHERE s.CanalId = @CanalId";
                    canal.CanalDetail = connection.Query<CanalDetail>(statementCanalDetail, new { CanalId = canal.Id }).ToList();
                }
                return data;
            }
        }

        /// <summary>
        /// Dapper's QuerySingle throws when the Id matches no row. Only Canal columns are read
        /// here, and CanalDetail is not queried.
        /// </summary>
        public Canal GetById(int id)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = "SELECT * FROM dbo.Canal s WHERE s.Id = @Id";
                return connection.QuerySingle<Canal>(statement, new { Id = id});
            }
        }

        /// <summary>
        /// Changes the caller's object: it gets a fresh CanalId, CreateDate set to the local time
        /// now, and the database identity in Id. Id is not part of the insert, so any value it had
        /// beforehand is ignored and then overwritten.
        /// </summary>
        public Canal Add(Canal canal)
        {
            canal.CanalId = Guid.NewGuid();
            canal.CreateDate = DateTime.Now;
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = @"INSERT INTO dbo.Canal
(CanalId, ProjectId, Date, EntryFlue, ExitFlue, Neighbourhood, Street, FlowDirection, DuctDiameter, DuctType, ImagingReason, ControlType, Weather, DuctProtection, Meter, VideoFilePath, VideoDuration, CreateDate)
OUTPUT Inserted.Id
VALUES
(@CanalId, @ProjectId, @Date, @EntryFlue, @ExitFlue, @Neighbourhood, @Street, @FlowDirection, @DuctDiameter, @DuctType, @ImagingReason, @ControlType, @Weather, @DuctProtection, @Meter, @VideoFilePath, @VideoDuration, @CreateDate)";

                int id = connection.QuerySingle<int>(
                    statement,
                    new
                    {
                        canal.CanalId, canal.ProjectId, canal.Date, canal.EntryFlue, canal.ExitFlue, canal.Neighbourhood, 
                        canal.Street, canal.FlowDirection, canal.DuctDiameter, canal.DuctType, canal.ImagingReason, 
                        canal.ControlType, canal.Weather, canal.DuctProtection, canal.Meter, canal.VideoFilePath, canal.VideoDuration, canal.CreateDate
                    });

                // The same instance is returned, so the caller's reference and the return value
                // are the same object.
                canal.Id = id;
                return canal;
            }
        }

        /// <summary>
        /// Writes every column except CreateDate, which keeps its value from the insert. The count
        /// of affected rows is not checked, so an Id with no matching row still returns the object
        /// unchanged.
        /// </summary>
        public Canal Update(Canal canal)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = @"UPDATE dbo.Canal SET 
CanalId = @CanalId, 
ProjectId = @ProjectId, 
Date = @Date, 
EntryFlue = @EntryFlue, 
ExitFlue = @ExitFlue, 
Neighbourhood = @Neighbourhood,
Street = @Street, 
FlowDirection = @FlowDirection, 
DuctDiameter = @DuctDiameter, 
DuctType = @DuctType, 
ImagingReason = @ImagingReason, 
ControlType = @ControlType, 
Weather = @Weather, 
DuctProtection = @DuctProtection, 
Meter = @Meter, 
VideoFilePath = @VideoFilePath, 
VideoDuration = @VideoDuration
WHERE Id = @Id";

                connection.Execute(
                    statement,
                    new
                    {
                        canal.CanalId,
                        canal.ProjectId,
                        canal.Date,
                        canal.EntryFlue,
                        canal.ExitFlue,
                        canal.Neighbourhood,
                        canal.Street,
                        canal.FlowDirection,
                        canal.DuctDiameter,
                        canal.DuctType,
                        canal.ImagingReason,
                        canal.ControlType,
                        canal.Weather,
                        canal.DuctProtection,
                        canal.Meter,
                        canal.VideoFilePath,
                        canal.VideoDuration,
                        canal.Id
                    });

                return canal;
            }
        }

        /// <summary>
        /// Only canal.Id is used. The result is true when at least one row was removed and false
        /// when no row has that Id.
        /// </summary>
        public bool Delete(Canal canal)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = "DELETE FROM dbo.Canal WHERE Id = @Id";

                var result = connection.Execute(statement, new { canal.Id });
                return result > 0;
            }
        }
        /// <summary>
        /// Because canal is passed by ref, the caller's variable is replaced with a new object read
        /// from the database. QuerySingle throws when no row matches, and the catch swallows it and
        /// any connection error. In that case the assignment never runs, so the caller keeps its
        /// old object.
        /// </summary>
        public void Reload(ref Canal canal)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_connectionString))
                {
                    string statement = "SELECT * FROM dbo.Canal WHERE Id = @Id";
                    canal = connection.QuerySingle<Canal>(statement, new { canal.Id });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a new canal from the source's location and inspection fields. Date is today at
        /// midnight, Meter starts at 0 and VideoFilePath is the one supplied. VideoDuration is not
        /// copied. The detail and sensor lists start empty, and no child rows are copied in the
        /// database.
        /// </summary>
        public Canal CopyCanal(Canal canal,string videoFilePath)
        {
            var canalCopy = new Canal { 
                CanalId = Guid.NewGuid(),
                ProjectId = canal.ProjectId,
                Project = canal.Project, 
                Date = DateTime.Now.Date,
                EntryFlue = canal.EntryFlue,
                ExitFlue = canal.ExitFlue,
                Neighbourhood = canal.Neighbourhood,
                Street = canal.Street,
                FlowDirection = canal.FlowDirection,
                DuctDiameter = canal.DuctDiameter,
                DuctType = canal.DuctType ,
                ImagingReason = canal.ImagingReason,
                ControlType = canal.ControlType,
                Weather = canal.Weather,
                DuctProtection = canal.DuctProtection,
                Meter = 0,
                VideoFilePath = videoFilePath,
                CreateDate = DateTime.Now,
                CanalDetail = new List<CanalDetail>(),
                SensorData = new List<SensorData>(),
            };
            // Add replaces the CanalId and CreateDate set above with its own values and assigns
            // the new Id to canalCopy, which is why canalCopy is returned rather than Add's
            // result.
            Add(canalCopy);
            return canalCopy;
        }

        /// <summary>
        /// Returns an empty list, not null, when the canal has no detail rows.
        /// </summary>
        public List<CanalDetail> GetCanalDetailsByCanalId(int canalId)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = "SELECT * FROM dbo.CanalDetail s WHERE s.CanalId = @CanalId";
                return connection.Query<CanalDetail>(statement, new { CanalId = canalId }).ToList();
            }
        }
        /// <summary>
        /// Follows the same pattern as Add: it stamps a new Guid and the local time now onto the
        /// caller's object, inserts the row and writes the identity back into Id. CanalId must
        /// already hold the parent canal's integer Id.
        /// </summary>
        public CanalDetail CreateCanalDetail(CanalDetail canalDetail)
        {
            canalDetail.CanalDetailId = Guid.NewGuid();
            canalDetail.CreateDate = DateTime.Now;
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = @"INSERT INTO dbo.CanalDetail
(CanalDetailId, CanalDetailType, CanalId, Atv, Description, Description2, Picture1, Picture2, VideoTime, Position,CreateDate)
OUTPUT Inserted.Id
VALUES
(@CanalDetailId, @CanalDetailType, @CanalId, @Atv, @Description, @Description2, @Picture1, @Picture2, @VideoTime, @Position, @CreateDate)";

                int id = connection.QuerySingle<int>(
                    statement,
                    new
                    {
                        canalDetail.CanalDetailId,
                        canalDetail.CanalDetailType,
                        canalDetail.CanalId,
                        canalDetail.Atv,
                        canalDetail.Description,
                        canalDetail.Description2,
                        canalDetail.Picture1,
                        canalDetail.Picture2,
                        canalDetail.VideoTime,
                        canalDetail.Position,
                        canalDetail.CreateDate
                    });

                canalDetail.Id = id;
                return canalDetail;
            }
        }

        public bool DeleteCanalDetail(CanalDetail canalDetail)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = "DELETE FROM dbo.CanalDetail WHERE Id = @Id";

                var result = connection.Execute(statement, new { canalDetail.Id });
                return result > 0;
            }
        }
        /// <summary>
        /// CreateDate is left out of the SET list, so it keeps its value from the insert. Rows
        /// affected are not checked.
        /// </summary>
        public CanalDetail UpdateCanalDetail(CanalDetail canalDetail)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = @"UPDATE dbo.CanalDetail 
SET CanalDetailId = @CanalDetailId, 
	CanalDetailType = @CanalDetailType, 
	CanalId = @CanalId, 
	Atv = @Atv, 
	Description = @Description, 
	Description2 = @Description2, 
	Picture1 = @Picture1, 
	Picture2 = @Picture2, 
	VideoTime = @VideoTime, 
	Position = @Position
WHERE Id = @Id";

                connection.Execute(
                    statement,
                    new
                    {
                        canalDetail.CanalDetailId,
                        canalDetail.CanalDetailType,
                        canalDetail.CanalId,
                        canalDetail.Atv,
                        canalDetail.Description,
                        canalDetail.Description2,
                        canalDetail.Picture1,
                        canalDetail.Picture2,
                        canalDetail.VideoTime,
                        canalDetail.Position,
                        canalDetail.Id
                    });

                return canalDetail;
            }
        }
        /// <summary>
        /// Removing zero rows still counts as success. The result is false only when opening the
        /// connection or running the delete throws.
        /// </summary>
        public bool ClearCanalSensorData(int canalId)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_connectionString))
                {
                    string statement = "DELETE FROM dbo.SensorData WHERE CanalId = @CanalId";

                    connection.Execute(statement, new { CanalId = canalId });
                }
                return true;
            }
            catch { return false; }
        }
        public bool AddCanalSensorData(SensorData data)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                // The insert runs only when the canal has no reading at this Meter yet, so the
                // pair (CanalId, Meter) stays unique through this method. When a row already
                // exists, the batch returns no result set.
                string statement = @"IF NOT EXISTS (SELECT Id FROM dbo.SensorData s WHERE s.CanalId = @CanalId AND s.Meter = @Meter)
BEGIN
	INSERT INTO	dbo.SensorData
	(CanalId,Slope,Meter)
	OUTPUT Inserted.Id
	VALUES
	(@CanalId,@Slope,@Meter)
END";

                // QuerySingleOrDefault turns the empty result from the skipped insert into 0. For
                // example, if a reading for Meter 12 already exists, id is 0 and the method
                // returns false.
                var id = connection.QuerySingleOrDefault<long>(
                    statement,
                    new
                    {
                        data.CanalId,
                        data.Slope,
                        data.Meter
                    });
                // Id is overwritten even on the duplicate path, so an object that already had an
                // Id ends up with 0.
                data.Id = id;
                return data.Id > 0;
            }
        }
        /// <summary>
        /// False when the delete fails, as ClearCanalSensorData reports it.
        /// </summary>
        public bool RemoveCanalSensorData(SensorData data)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(_connectionString))
                {
                    string statement = "DELETE FROM dbo.SensorData WHERE Id = @Id";
                    // Zero rows affected is not treated as a failure, so an Id that is not stored
                    // still returns true.
                    connection.Execute(statement, new { data.Id });
                }
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// The query uses canal.Id, so the canal must already be saved. Rows come back in ascending
        /// Meter order, and the list is empty when the canal has no readings.
        /// </summary>
        public List<SensorData> GetCanalSensorData(Canal canal)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                string statement = "SELECT * FROM dbo.SensorData s WHERE s.CanalId = @CanalId ORDER BY s.Meter";
                return connection.Query<SensorData>(statement, new { CanalId = canal.Id }).ToList();
            }

        }
    }
}
