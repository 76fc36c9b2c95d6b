/*
 * Exercises the project and canal repositories against a database file that the collection fixture
 * deletes once, before the first test of the "Database" collection runs. Each test makes its own
 * project and the canals under it, so no test depends on another's rows, although earlier rows
 * stay in the shared file. The project test goes through add, update with the three info records,
 * both read paths, reload by reference and delete. The canal tests go through update, copy,
 * observation details and per-meter sensor readings, and check what a delete removes along with a
 * canal.
 */
using System;
using System.IO;
using System.Linq;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository;
using Xunit;

namespace RenriNix.Desktop.Tests
{
    /// <summary>Starts the tests on a new database (App.config: renrinix-tests.db) made from the shipped scripts.</summary>
    public sealed class DatabaseFixture
    {
        /// <summary>
        /// Runs once for the whole collection, since xUnit makes a single instance of a collection
        /// fixture. File.Delete does not throw when the file is absent, as on a first run.
        /// </summary>
        public DatabaseFixture() => File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "renrinix-tests.db"));
    }

    /// <summary>
    /// The name links this definition to every class marked [Collection("Database")], here and in
    /// ServiceTests, so those classes share the fixture and are not run in parallel with each
    /// other.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }

    [Collection("Database")]
    public class RepositoryTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets fresh repositories.
        /// </summary>
        private readonly ProjectRepository _projects = new ProjectRepository();
        private readonly CanalRepository _canals = new CanalRepository();

        private Project NewProject() => _projects.Add(new Project
        {
            ProjectId = Guid.NewGuid(), Name = "Kanal etüdü", CityId = 34, DistrictId = 34, Neighborhood = "Moda", Path = "p", Date = new DateTime(2020, 5, 1)
        });

        private Canal NewCanal(int projectId) => _canals.Add(new Canal
        {
            ProjectId = projectId, Date = new DateTime(2020, 5, 2), EntryFlue = "B1", ExitFlue = "B2", Street = "Gül", FlowDirection = "AY",
            DuctDiameter = "300", DuctType = "PVC", ImagingReason = "R", ControlType = "K", Weather = "Güneşli", DuctProtection = "Var",
            Meter = 12.5, VideoFilePath = "a.mp4", VideoDuration = 90000
        });

        [Fact]
        public void ProjectIsStoredWithItsInfosAndLoadedWithCityAndDistrict()
        {
            var project = NewProject();
            Assert.True(project.Id > 0);
            // Add fills CreateDate with the current time, which is checked here within a
            // one-minute window.
            Assert.True(DateTime.Now - project.CreateDate < TimeSpan.FromMinutes(1));

            project.OperatorInfo = new OperatorInfo { Name = "Ali", Surname = "Şen", VehiclePlate = "34 AB 12" };
            project.CustomerInfo = new CustomerInfo { Name = "Belediye", Company = "Su İdaresi", Address = "Adres" };
            project.CompanyInfo = new CompanyInfo { Name = "Firma", Company = "Firma AŞ", Address = "Adres" };
            // The first Update stores the three new info objects and writes their ids back onto
            // the project and onto the info objects themselves.
            _projects.Update(project);
            var operatorId = project.OperatorInfoId;
            Assert.True(operatorId > 0 && project.CustomerInfoId > 0 && project.CompanyInfoId > 0);
            Assert.Equal(operatorId, project.OperatorInfo.Id);

            project.OperatorInfo.Name = "Ayşe";
            project.CompanyInfo.Web = "firma.example";
            project.Name = "Yeni ad";
            // A second Update must change the existing info rows in place, so the operator id
            // stays the same.
            _projects.Update(project);
            Assert.Equal(operatorId, project.OperatorInfoId);

            // Both read paths must fill City, District and the three infos, so the loop checks
            // each of them the same way.
            var loaded = _projects.GetById(project.Id);
            var listed = _projects.GetAll().Single(p => p.Id == project.Id);
            foreach (var p in new[] { loaded, listed })
            {
                Assert.Equal(project.ProjectId, p.ProjectId);
                Assert.Equal(project.CreateDate, p.CreateDate);
                Assert.Equal("Yeni ad", p.Name);
                Assert.Equal("İstanbul", p.City.Name);
                Assert.Equal(34, p.District.CityId);
                Assert.Equal("Ayşe", p.OperatorInfo.Name);
                Assert.Equal("Su İdaresi", p.CustomerInfo.Company);
                Assert.Equal("firma.example", p.CompanyInfo.Web);
            }

            // Reload takes an object holding only an Id and fills it from the database, for
            // projects and info records alike.
            var reloaded = new Project { Id = project.Id };
            _projects.Reload(ref reloaded);
            Assert.Equal(new DateTime(2020, 5, 1), reloaded.Date);
            var info = new CustomerInfo { Id = project.CustomerInfo.Id };
            _projects.Reload(ref info);
            Assert.Equal("Belediye", info.Name);

            _projects.DeleteProject(project);
            // After the delete, GetById throws rather than returning null, and reloading the
            // deleted row leaves an object whose Id is 0.
            Assert.Throws<InvalidOperationException>(() => _projects.GetById(project.Id));
            _projects.Reload(ref reloaded);
            Assert.Equal(0, reloaded.Id);
            // The infos stay after their project; their repositories delete them.
            Assert.True(new OperatorInfoRepository().Delete(project.OperatorInfo));
            Assert.True(new CustomerInfoRepository().Delete(project.CustomerInfo));
            Assert.True(new CompanyInfoRepository().Delete(project.CompanyInfo));
        }

        [Fact]
        public void CanalIsUpdatedCopiedAndDeletedWithItsObservationsAndReadings()
        {
            var project = NewProject();
            var canal = NewCanal(project.Id);
            Assert.True(canal.Id > 0);
            Assert.NotEqual(Guid.Empty, canal.CanalId);
            var created = canal.CreateDate;

            canal.Street = "Lale";
            // CreateDate is given a different value only to show that Update leaves the stored
            // creation date as it was.
            canal.CreateDate = new DateTime(2001, 1, 1);
            _canals.Update(canal);
            var stored = _canals.GetById(canal.Id);
            Assert.Equal("Lale", stored.Street);
            Assert.Equal(created, stored.CreateDate);
            Assert.Equal(canal.CanalId, stored.CanalId);
            Assert.Equal(90000, stored.VideoDuration);

            _canals.CreateCanalDetail(new CanalDetail { CanalId = canal.Id, CanalDetailType = CanalDetailType.StreetPicture, Description = "Sokak" });
            // The copy is made after the detail exists, so the copy's empty CanalDetail shows that
            // details are not copied. The copy keeps Street but gets Meter 0, the given video path
            // and today's date.
            var copy = _canals.CopyCanal(stored, "b.mp4");
            var all = _canals.GetAllByProjectId(project.Id);
            Assert.Equal(new[] { canal.Id, copy.Id }, all.Select(c => c.Id).OrderBy(i => i));
            Assert.Single(all.Single(c => c.Id == canal.Id).CanalDetail);
            var copied = all.Single(c => c.Id == copy.Id);
            Assert.Empty(copied.CanalDetail);
            Assert.Equal(("Lale", 0d, "b.mp4", DateTime.Now.Date), (copied.Street, copied.Meter, copied.VideoFilePath, copied.Date));

            // A reading is added so the delete can be seen removing the sensor data as well as the
            // details along with the canal.
            _canals.AddCanalSensorData(new SensorData { CanalId = canal.Id, Slope = 1, Meter = 1 });
            Assert.True(_canals.Delete(canal));
            Assert.Empty(_canals.GetCanalDetailsByCanalId(canal.Id));
            Assert.Empty(_canals.GetCanalSensorData(canal));
            var gone = canal;
            // Reloading the deleted canal leaves the reference on the same object, unlike the
            // project Reload above, which left Id 0.
            _canals.Reload(ref gone);
            Assert.Same(canal, gone);
        }

        [Fact]
        public void SensorReadingsAreKeptOncePerMeterInMeterOrder()
        {
            var canal = NewCanal(NewProject().Id);
            Assert.True(_canals.AddCanalSensorData(new SensorData { CanalId = canal.Id, Slope = 1.5, Meter = 2 }));
            // A second reading at meter 2 is refused with false, and its slope of 9 is not stored.
            Assert.False(_canals.AddCanalSensorData(new SensorData { CanalId = canal.Id, Slope = 9, Meter = 2 }));
            Assert.True(_canals.AddCanalSensorData(new SensorData { CanalId = canal.Id, Slope = -0.5, Meter = 1 }));

            var readings = _canals.GetCanalSensorData(canal);
            // Readings come back ordered by meter, although meter 2 was added before meter 1.
            Assert.Equal(new[] { (1d, -0.5), (2d, 1.5) }, readings.Select(r => (r.Meter, r.Slope)));
            // readings[0] is the meter 1 reading, so the meter 2 reading is the one left.
            _canals.RemoveCanalSensorData(readings[0]);
            Assert.Equal(2d, _canals.GetCanalSensorData(canal).Single().Meter);

            // Clearing returns true here with one reading left, and removes it.
            Assert.True(_canals.ClearCanalSensorData(canal.Id));
            Assert.Empty(_canals.GetCanalSensorData(canal));
        }
    }
}
