/*
 * Reads and writes project rows in SQL Server through Dapper, attaching each project's city,
 * district and optional company, customer and operator records. Every method opens its own
 * SqlConnection from the connection string inherited from RepositoryBase and disposes it before
 * returning, so calls share nothing but that string. Reads load the Project row first and then
 * fetch each related row by its foreign key. Update works the other way round: it saves the
 * related records first, so that any freshly inserted Id is in place before the Project row is
 * written. The Reload overloads refresh a single object for the caller through a ref parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Dapper;
using Microsoft.Data.SqlClient;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;

namespace RenriNix.Desktop.ModelRepository.Repository
{
    /// <summary>
    /// Exported to MEF under the IProjectRepository contract; the Shared policy makes the container
    /// give one instance to every importer, and that instance's only field is the read-only
    /// connection string set by RepositoryBase.
    /// </summary>
    [Export(typeof(IProjectRepository)), PartCreationPolicy(CreationPolicy.Shared)]
    public class ProjectRepository : RepositoryBase, IProjectRepository
    {
        /// <summary>
        /// The base constructor runs first and reads the connection string, so a missing
        /// DefaultConnection entry throws when MEF creates this part.
        /// </summary>
        [ImportingConstructor]
        public ProjectRepository()
        {

        }

        /// <summary>
        /// Returns every Project with its navigation objects filled in. One query fetches all
        /// projects, and then each project costs up to five more single-row queries on the same
        /// connection. For example, 10 projects with all three optional Ids set take 1 + 10 × 5 =
        /// 51 round trips. An empty table returns an empty list with no further queries.
        /// </summary>
        public List<Project> GetAll()
        {
            // The connection is never opened here; Dapper opens a closed connection for each call
            // and closes it again, and the using block disposes it on return or exception.
            using (var connection = new SqlConnection(_connectionString))
            {
                var query = @"SELECT * FROM dbo.Project";

                // Dapper's Query buffers by default, so the first reader is finished before the
                // per-project lookups reuse this connection; ToList gives the List type the method
                // returns.
                var projects = connection.Query<Project>(query).ToList();

                foreach (var project in projects)
                {
                    query = "SELECT * FROM dbo.City WHERE Id = @Id";
                    // QuerySingle throws when the Id matches no row or more than one, so a CityId
                    // that points at no City row aborts the whole GetAll call.
                    var city = connection.QuerySingle<City>(query, new { Id = project.CityId });
                    if (city != null)
                        project.City = city;

                    query = "SELECT * FROM dbo.District WHERE Id = @Id";
                    var district = connection.QuerySingle<District>(query, new { Id = project.DistrictId });
                    if (district != null)
                        project.District = district;

                    // The company, customer and operator Ids are nullable; a null Id skips that
                    // lookup, and this method leaves the matching navigation property unset.
                    if (project.CompanyInfoId != null)
                    {
                        query = "SELECT * FROM dbo.CompanyInfo WHERE Id = @Id";
                        var companyInfo = connection.QuerySingle<CompanyInfo>(query, new { Id = project.CompanyInfoId });
                        if (companyInfo != null)
                            project.CompanyInfo = companyInfo;
                    }

                    if (project.CustomerInfoId != null)
                    {
                        query = "SELECT * FROM dbo.CustomerInfo WHERE Id = @Id";
                        var customerInfo = connection.QuerySingle<CustomerInfo>(query, new { Id = project.CustomerInfoId });
                        project.CustomerInfo = customerInfo;
                    }

                    if (project.OperatorInfoId != null)
                    {
                        query = "SELECT * FROM dbo.OperatorInfo WHERE Id = @Id";
                        var operatorInfo = connection.QuerySingle<OperatorInfo>(query, new { Id = project.OperatorInfoId });
                        project.OperatorInfo = operatorInfo;
                    }
                }

                return projects;
            }
        }

        /// <summary>
        /// Loads one Project by primary key and attaches its related records with the same lookups
        /// and rules as GetAll. QuerySingle throws when no Project has this Id, so a missing
        /// project surfaces as an exception rather than as a null result.
        /// </summary>
        public Project GetById(int projectId)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var query = "SELECT * FROM dbo.Project WHERE Id = @Id";

                var project = connection.QuerySingle<Project>(query, new { Id = projectId });

                if (project != null)
                {
                    query = "SELECT * FROM dbo.City WHERE Id = @Id";
                    var city = connection.QuerySingle<City>(query, new { Id = project.CityId });
                    if (city != null)
                        project.City = city;

                    query = "SELECT * FROM dbo.District WHERE Id = @Id";
                    var district = connection.QuerySingle<District>(query, new { Id = project.DistrictId });
                    if (district != null)
                        project.District = district;

                    if (project.CompanyInfoId != null)
                    {
                        query = "SELECT * FROM dbo.CompanyInfo WHERE Id = @Id";
                        var companyInfo = connection.QuerySingle<CompanyInfo>(query, new { Id = project.CompanyInfoId });
                        if (companyInfo != null)
                            project.CompanyInfo = companyInfo;
                    }

                    if (project.CustomerInfoId != null)
                    {
                        query = "SELECT * FROM dbo.CustomerInfo WHERE Id = @Id";
                        var customerInfo = connection.QuerySingle<CustomerInfo>(query, new { Id = project.CustomerInfoId });
                        project.CustomerInfo = customerInfo;
                    }

                    if (project.OperatorInfoId != null)
                    {
                        query = "SELECT * FROM dbo.OperatorInfo WHERE Id = @Id";
                        var operatorInfo = connection.QuerySingle<OperatorInfo>(query, new { Id = project.OperatorInfoId });
                        project.OperatorInfo = operatorInfo;
                    }
                }

                return project;
            }
        }

        /// <summary>
        /// Inserts the project's own columns and foreign-key Ids, then returns the same instance
        /// with Id and CreateDate filled in. Attached City, District, company, customer and
        /// operator objects are not written; only their Ids are stored.
        /// </summary>
        public Project Add(Project project)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                // OUTPUT Inserted.Id returns the Id the database generated for the new row as a
                // single one-column result, which QuerySingle<int> reads.
                var query = @"INSERT INTO dbo.Project
( OperatorInfoId, CustomerInfoId, CompanyInfoId, ProjectId, CityId, DistrictId, Neighborhood, Name, Path, Date, ImgPath, CreateDate)
OUTPUT Inserted.Id
VALUES
( @OperatorInfoId, @CustomerInfoId, @CompanyInfoId, @ProjectId, @CityId, @DistrictId, @Neighborhood,  @Name,  @Path, @Date, @ImgPath, @CreateDate)";
                // CreateDate is stamped with local machine time before the insert, so the saved
                // value and the object's value match. Update never writes this column, so the
                // first value is kept.
                project.CreateDate = DateTime.Now;
                var id = connection.QuerySingle<int>(query, new
                {
                    project.OperatorInfoId,
                    project.CustomerInfoId,
                    project.CompanyInfoId,
                    project.ProjectId,
                    project.CityId,
                    project.DistrictId,
                    project.Neighborhood,
                    project.Name,
                    project.Path,
                    project.Date,
                    project.ImgPath,
                    project.CreateDate
                });

                // The generated Id is written back onto the caller's object, which is also the
                // return value.
                project.Id = id;

                return project;
            }
        }

        /// <summary>
        /// Saves a project together with any attached operator, customer and company objects. Each
        /// attached object is inserted when the project's foreign-key Id for it is null or not
        /// positive, and is updated otherwise. These saves run before the Project UPDATE because a
        /// freshly inserted child's Id must be copied into the project first. A null navigation
        /// object is skipped, and the project's existing Id for it is written unchanged.
        /// </summary>
        public Project Update(Project project)
{
    string query = string.Empty;
    using (var connection = new SqlConnection(_connectionString))
    {
        // Example: OperatorInfo is set and OperatorInfoId is null, so GetValueOrDefault gives 0
        // and the INSERT branch runs. If the database returns 7, both OperatorInfo.Id and
        // OperatorInfoId become 7, and the Project row is then updated with OperatorInfoId = 7.
        if (project.OperatorInfo != null)
        {
            // The branch is chosen by the project's OperatorInfoId, but the UPDATE's WHERE clause
            // uses OperatorInfo.Id, so both must hold the same value for the intended row to
            // change.
            if (project.OperatorInfoId.GetValueOrDefault() > 0)
            {
                // Güncelleme işlemi
                query = "UPDATE dbo.OperatorInfo SET Name = @Name, Surname = @Surname, VehiclePlate = @VehiclePlate, Camera = @Camera WHERE Id = @Id";
                connection.Execute(query, new
                {
                    project.OperatorInfo.Name,
                    project.OperatorInfo.Surname,
                    project.OperatorInfo.VehiclePlate,
                    project.OperatorInfo.Camera,
                    project.OperatorInfo.Id
                });
            }
            else
            {
                // Yeni kayıt ekleme işlemi
                query = @"INSERT INTO dbo.OperatorInfo (Name, Surname, VehiclePlate, Camera)
                          OUTPUT Inserted.Id
                          VALUES (@Name, @Surname, @VehiclePlate, @Camera)";
                var newOperatorInfoId = connection.QuerySingle<int>(query, new
                {
                    project.OperatorInfo.Name,
                    project.OperatorInfo.Surname,
                    project.OperatorInfo.VehiclePlate,
                    project.OperatorInfo.Camera
                });

                // The nested object's Id and the project's foreign key both get the new value, so
                // a second Update call takes the UPDATE branch instead of inserting again.
                project.OperatorInfo.Id = newOperatorInfoId;
                project.OperatorInfoId = newOperatorInfoId;
            }
        }

        if (project.CustomerInfo != null)
        {
            // This is the same insert-or-update choice as for the operator: it is keyed on
            // CustomerInfoId, while the UPDATE matches on CustomerInfo.Id.
            if (project.CustomerInfoId.GetValueOrDefault() > 0)
            {
                // Güncelleme işlemi
                query = @"UPDATE dbo.CustomerInfo SET
                          Employer = @Employer, Name = @Name, Company = @Company, Competent = @Competent, TaxOffice = @TaxOffice, TaxNumber = @TaxNumber, Address = @Address, City = @City, Country = @Country, PhoneNumber = @PhoneNumber, FaxNumber = @FaxNumber, GsmNumber = @GsmNumber, Email = @Email, Web = @Web
                          WHERE Id = @Id";
                connection.Execute(query, new
                {
                    project.CustomerInfo.Employer,
                    project.CustomerInfo.Name,
                    project.CustomerInfo.Company,
                    project.CustomerInfo.Competent,
                    project.CustomerInfo.TaxOffice,
                    project.CustomerInfo.TaxNumber,
                    project.CustomerInfo.Address,
                    project.CustomerInfo.City,
                    project.CustomerInfo.Country,
                    project.CustomerInfo.PhoneNumber,
                    project.CustomerInfo.FaxNumber,
                    project.CustomerInfo.GsmNumber,
                    project.CustomerInfo.Email,
                    project.CustomerInfo.Web,
                    project.CustomerInfo.Id
                });
            }
            else
            {
                // Yeni kayıt ekleme işlemi
                query = @"INSERT INTO dbo.CustomerInfo (Employer, Name, Company, Competent, TaxOffice, TaxNumber, Address, City, Country, PhoneNumber, FaxNumber, GsmNumber, Email, Web)
                          OUTPUT Inserted.Id
                          VALUES (@Employer, @Name, @Company, @Competent, @TaxOffice, @TaxNumber, @Address, @City, @Country, @PhoneNumber, @FaxNumber, @GsmNumber, @Email, @Web)";
                var newCustomerInfoId = connection.QuerySingle<int>(query, new
                {
                    project.CustomerInfo.Employer,
                    project.CustomerInfo.Name,
                    project.CustomerInfo.Company,
                    project.CustomerInfo.Competent,
                    project.CustomerInfo.TaxOffice,
                    project.CustomerInfo.TaxNumber,
                    project.CustomerInfo.Address,
                    project.CustomerInfo.City,
                    project.CustomerInfo.Country,
                    project.CustomerInfo.PhoneNumber,
                    project.CustomerInfo.FaxNumber,
                    project.CustomerInfo.GsmNumber,
                    project.CustomerInfo.Email,
                    project.CustomerInfo.Web
                });

                project.CustomerInfo.Id = newCustomerInfoId;
                project.CustomerInfoId = newCustomerInfoId;
            }
        }

        if (project.CompanyInfo != null)
        {
            // The company record follows the same pattern; unlike CustomerInfo, it has no Employer
            // column to write.
            if (project.CompanyInfoId.GetValueOrDefault() > 0)
            {
                // Güncelleme işlemi
                query = @"UPDATE dbo.CompanyInfo SET
                          Name = @Name, Company = @Company, Competent = @Competent, TaxOffice = @TaxOffice, TaxNumber = @TaxNumber, Address = @Address, City = @City, Country = @Country, PhoneNumber = @PhoneNumber, FaxNumber = @FaxNumber, GsmNumber = @GsmNumber, Email = @Email, Web = @Web
                          WHERE Id = @Id";
                connection.Execute(query, new
                {
                    project.CompanyInfo.Name,
                    project.CompanyInfo.Company,
                    project.CompanyInfo.Competent,
                    project.CompanyInfo.TaxOffice,
                    project.CompanyInfo.TaxNumber,
                    project.CompanyInfo.Address,
                    project.CompanyInfo.City,
                    project.CompanyInfo.Country,
                    project.CompanyInfo.PhoneNumber,
                    project.CompanyInfo.FaxNumber,
                    project.CompanyInfo.GsmNumber,
                    project.CompanyInfo.Email,
                    project.CompanyInfo.Web,
                    project.CompanyInfo.Id
                });
            }
            else
            {
                // Yeni kayıt ekleme işlemi
                query = @"INSERT INTO dbo.CompanyInfo (Name, Company, Competent, TaxOffice, TaxNumber, Address, City, Country, PhoneNumber, FaxNumber, GsmNumber, Email, Web)
                          OUTPUT Inserted.Id
                          VALUES (@Name, @Company, @Competent, @TaxOffice, @TaxNumber, @Address, @City, @Country, @PhoneNumber, @FaxNumber, @GsmNumber, @Email, @Web)";
                var newCompanyInfoId = connection.QuerySingle<int>(query, new
                {
                    project.CompanyInfo.Name,
                    project.CompanyInfo.Company,
                    project.CompanyInfo.Competent,
                    project.CompanyInfo.TaxOffice,
                    project.CompanyInfo.TaxNumber,
                    project.CompanyInfo.Address,
                    project.CompanyInfo.City,
                    project.CompanyInfo.Country,
                    project.CompanyInfo.PhoneNumber,
                    project.CompanyInfo.FaxNumber,
                    project.CompanyInfo.GsmNumber,
                    project.CompanyInfo.Email,
                    project.CompanyInfo.Web
                });

                project.CompanyInfo.Id = newCompanyInfoId;
                project.CompanyInfoId = newCompanyInfoId;
            }
        }

        // Projeyi güncelleme işlemi
        query = @"UPDATE dbo.Project
                  SET OperatorInfoId = @OperatorInfoId, CustomerInfoId = @CustomerInfoId, CompanyInfoId = @CompanyInfoId, ProjectId = @ProjectId, CityId = @CityId, DistrictId = @DistrictId, Neighborhood = @Neighborhood, Name = @Name, Path = @Path, Date = @Date, ImgPath = @ImgPath
                  WHERE Id = @Id";

        // This runs after the child saves, so the three foreign-key Ids reflect any rows just
        // inserted. CreateDate is not in the SET list. An Id that matches no row changes nothing
        // and raises no error.
        connection.Execute(query, new
        {
            project.OperatorInfoId,
            project.CustomerInfoId,
            project.CompanyInfoId,
            project.ProjectId,
            project.CityId,
            project.DistrictId,
            project.Neighborhood,
            project.Name,
            project.Path,
            project.Date,
            project.ImgPath,
            project.Id
        });

        return project;
    }
}
        /// <summary>
        /// Deletes the Project row by its Id. This method issues no delete for the related
        /// operator, customer or company rows. An Id that matches nothing affects no rows and
        /// raises no error.
        /// </summary>
        public void DeleteProject(Project project)
        {
            using (var connection = new SqlConnection(_connectionString))
            {
                var query = "DELETE FROM dbo.Project WHERE Id = @Id";
                connection.Execute(query, new { Id = project.Id });
            }
        }

        /// <summary>
        /// Replaces the caller's OperatorInfo with a fresh copy read by its Id; the ref parameter
        /// lets the new instance reach the caller. Any failure, including no matching row, is
        /// swallowed before the assignment happens, so the caller keeps its original object.
        /// </summary>
        public void Reload(ref OperatorInfo operatorInfo)
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    var query = "SELECT * FROM dbo.OperatorInfo WHERE Id = @Id";
                    operatorInfo = connection.QuerySingle<OperatorInfo>(query, new { Id = operatorInfo.Id });
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Refreshes a CustomerInfo the same way, but on any failure the caller's reference is
        /// replaced by a new empty CustomerInfo, and its previous Id is lost.
        /// </summary>
        public void Reload(ref CustomerInfo customerInfo)
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    var query = "SELECT * FROM dbo.CustomerInfo WHERE Id = @Id";
                    customerInfo = connection.QuerySingle<CustomerInfo>(query, new { Id = customerInfo.Id });
                }
            }
            catch
            {
                customerInfo = new CustomerInfo();
            }
        }

        /// <summary>
        /// Only the Project row's own columns are read; unlike GetById, this method loads no City,
        /// District or other related objects. On failure the caller gets a new empty Project.
        /// </summary>
        public void Reload(ref Project project)
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    var query = "SELECT * FROM dbo.Project WHERE Id = @Id";
                    project = connection.QuerySingle<Project>(query, new { Id = project.Id });
                }
            }
            catch
            {
                project = new Project();
            }
        }

        /// <summary>
        /// Refreshes a CompanyInfo the same way; on failure the reference is reset to a new empty
        /// CompanyInfo.
        /// </summary>
        public void Reload(ref CompanyInfo companyInfo)
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                {
                    var query = "SELECT * FROM dbo.CompanyInfo WHERE Id = @Id";
                    companyInfo = connection.QuerySingle<CompanyInfo>(query, new { Id = companyInfo.Id });
                }
            }
            catch
            {
                companyInfo = new CompanyInfo();
            }
        }
    }
}
