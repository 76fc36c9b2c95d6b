/*
 * Runs the service layer as the program composes it, taking the project, canal, setting and
 * predefined-value services from one ProgramFixture per class. The class shares the "Database"
 * collection with the repository tests, so both use the same database file and never run at once.
 * Tests act either by calling services or by publishing Prism events on the fixture's aggregator.
 * They then check the database, files under the fixture's temporary folder, and the Excel and PDF
 * reports written there. The settings object handed out by the common settings provider is shared
 * across the class, so the recording test sets SlopeAutoStart back before it ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using OfficeOpenXml;
using Prism.Events;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using Xunit;

namespace RenriNix.Desktop.Tests
{
    /// <summary>
    /// The parts composed as the program's start composes them: a MEF catalog of the model/repository
    /// and services assemblies, the container exporting itself and an EventAggregator. Once the
    /// project service exists, a catalog of the Infrastructure assembly (which holds no parts) is
    /// added: that raises the container's ExportsChanged, as the start's module catalogs do, and the
    /// project service then makes its recording and sensor subscriptions. Projects go to a temporary
    /// default project folder, saved as a setting.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        /// <summary>
        /// The batch below exports the container into itself, so parts that import a
        /// CompositionContainer receive this one.
        /// </summary>
        public readonly CompositionContainer Container;
        public readonly IEventAggregator Events = new EventAggregator();
        /// <summary>
        /// A new GUID in the "N" format gives each fixture a fresh folder name, so runs never see
        /// each other's projects.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "renrinix-" + Guid.NewGuid().ToString("N"));

        public ProgramFixture()
        {
            var catalog = new AggregateCatalog(Catalog(typeof(ProjectRepository).Assembly), Catalog(typeof(ProjectService).Assembly));
            Container = new CompositionContainer(catalog);
            var batch = new CompositionBatch();
            // The container and the aggregator are composed as values before any part is
            // requested, so parts that import them can be created.
            batch.AddExportedValue(Container);
            batch.AddExportedValue(Events);
            Container.Compose(batch);

            // The folder is saved through the setting service, and the provider refreshed, before
            // the project service is first requested below. The settings test later expects this
            // folder back.
            var common = Get<SettingProvider<CommonSettings>>();
            common.Settings.DefaultProjectFolder = Folder;
            Get<ISettingService>().SaveSetting(common.Settings);
            common.Refresh();
            Get<IProjectService>();
            catalog.Catalogs.Add(Catalog(typeof(Utils).Assembly));
        }

        /// <summary>The assembly's parts that load under Mono (WPF types such as OsdSettings' colours do not).</summary>
        private static TypeCatalog Catalog(Assembly assembly)
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            return new TypeCatalog(types.Where(IsPart));
        }

        private static bool IsPart(Type type)
        {
            // A catalog over a single type has no parts when the type carries no exports, and any
            // exception while reading it counts as not a part.
            try { return new TypeCatalog(type).Parts.Any(); }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// GetExportedValue throws unless exactly one export matches.
        /// </summary>
        public T Get<T>() => Container.GetExportedValue<T>();

        /// <summary>
        /// Deletes the temporary folder together with every project and picture the class made in
        /// it.
        /// </summary>
        public void Dispose() => Utils.DeleteFolder(Folder);

        public static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 5000, "timed out");
                Thread.Sleep(20);
            }
        }

        public string NewPicture(string name)
        {
            var path = Path.Combine(Folder, name);
            Directory.CreateDirectory(Folder);
            // Writes a 16×16 JPEG. CreateDirectory does nothing if the folder already exists, and
            // a repeated name overwrites the earlier picture.
            using (var bitmap = new Bitmap(16, 16)) bitmap.Save(path, ImageFormat.Jpeg);
            return path;
        }
    }

    [Collection("Database")]
    public class ServiceTests : IClassFixture<ProgramFixture>
    {
        private readonly ProgramFixture _program;
        private readonly IProjectService _projects;
        private readonly ICanalService _canals;

        public ServiceTests(ProgramFixture program)
        {
            _program = program;
            _projects = program.Get<IProjectService>();
            _canals = program.Get<ICanalService>();
        }

        private Project NewProject(string name)
        {
            // ImgPath points at a picture outside the project, and the first test shows that
            // CreateProject copies it into the project folder as logo.jpg.
            var project = new Project { Name = name, CityId = 34, DistrictId = 34, Neighborhood = "Moda", Date = new DateTime(2020, 5, 1), ImgPath = _program.NewPicture("logo-source.jpg") };
            Assert.True(_projects.CreateProject(project));
            return project;
        }

        /// <summary>
        /// Canals are created through the canal service, and the callers vary entry, exit and meter
        /// so the reports can tell the canals apart.
        /// </summary>
        private Canal NewCanal(int projectId, string entry, string exit, double meter) => _canals.Create(new Canal
        {
            ProjectId = projectId, Date = new DateTime(2020, 5, 2), EntryFlue = entry, ExitFlue = exit, Street = "Gül Sokak", FlowDirection = "AY",
            DuctDiameter = "300", DuctType = "PVC", ImagingReason = "Kontrol", ControlType = "Kamera", Weather = "Güneşli", DuctProtection = "Var", Meter = meter
        });

        [Fact]
        public void ProjectIsCreatedOpenedUpdatedAndDeletedWithItsFolderAndCanals()
        {
            var changed = new List<Project>();
            var deleted = new List<Project>();
            // These handlers are added to the fixture's shared aggregator, so the lists only
            // collect events published from this point on.
            _program.Events.GetEvent<ActiveProjectChangedEvent>().Subscribe(changed.Add);
            _program.Events.GetEvent<ActiveProjectDeletedEvent>().Subscribe(deleted.Add);

            // The slash in the name does not reach the path: the folder is MerkezHat, under the
            // default project folder.
            var project = NewProject("Merkez/Hat");
            var logo = Path.Combine(_program.Folder, "MerkezHat", "logo.jpg");
            Assert.Equal((Path.Combine(_program.Folder, "MerkezHat"), logo), (project.Path, project.ImgPath));
            Assert.True(File.Exists(logo));
            // Creating the project makes it active and publishes ActiveProjectChangedEvent once.
            Assert.Equal(project.Id, changed.Single().Id);
            Assert.Equal("İstanbul", _projects.ActiveProject.City.Name);

            // Loading the same project again publishes the change event a second time.
            _projects.LoadProject(_projects.GetAll().Single(p => p.Id == project.Id).Id);
            Assert.Equal(2, changed.Count);
            project.Name = "Yeni ad";
            // Clearing ImgPath and then updating removes the copied logo file.
            project.ImgPath = null;
            _projects.UpdateProject(project);
            Assert.Equal("Yeni ad", _projects.ActiveProject.Name);
            Assert.False(File.Exists(logo));

            // As the project list deletes: the project read again, without its canals.
            var canal = NewCanal(project.Id, "B1", "B2", 10);
            // DeleteProject removes the project folder and its canals, clears ActiveProject, and
            // publishes the deleted event with this project.
            _projects.DeleteProject(_projects.GetById(project.Id));
            Assert.False(Directory.Exists(project.Path));
            Assert.Empty(_canals.GetAllByProjectId(project.Id));
            Assert.Throws<InvalidOperationException>(() => _canals.GetById(canal.Id));
            Assert.Null(_projects.ActiveProject);
            Assert.Equal(project.Id, deleted.Single().Id);
        }

        [Fact]
        public void CanalAndObservationAreDeletedWithThePictureFiles()
        {
            var project = NewProject("Kanallar");
            var canal = NewCanal(project.Id, "B1", "B2", 10);
            var deleted = new List<Canal>();
            _program.Events.GetEvent<CanalDeletedEvent>().Subscribe(deleted.Add);

            var pictures = new[] { _program.NewPicture("a.jpg"), _program.NewPicture("b.jpg") };
            // Both picture paths sit in the fixture folder, and deleting the observation deletes
            // both files.
            var detail = _canals.CreateCanalDetail(new CanalDetail { CanalId = canal.Id, CanalDetailType = CanalDetailType.PictureObservation, Picture1 = pictures[0], Picture2 = pictures[1] });
            Assert.True(_canals.DeleteCanalDetail(detail));
            Assert.All(pictures, p => Assert.False(File.Exists(p)));

            Assert.True(_canals.Delete(canal));
            // The second delete finds no canal and returns false.
            Assert.False(_canals.Delete(canal));
            // Published once, by the delete that removed the canal.
            Assert.Same(canal, deleted.Single());
        }

        [Fact]
        public void SensorReadingsAreStoredOnlyWhileRecordingWithSlopeOnlyWhenMeasured()
        {
            var project = NewProject("Kayıt");
            var canal = NewCanal(project.Id, "B1", "B2", 10);
            // The published readings carry no CanalId, and the final check reads them back under
            // this canal, the active one.
            _projects.SetActiveCanal(canal);
            var events = _program.Events;
            Action<double, double> reading = (meter, slope) => events.GetEvent<NewSensorDataEvent>().Publish(new SensorData { Meter = meter, Slope = slope });

            // Meter 1 arrives before recording and is dropped, 2 is stored while recording, and 3
            // arrives during the pause and is dropped. Meter 4 is stored after recording resumes,
            // with slope 0 since SlopeAutoStart is off. Meter 5 keeps its slope once measuring is
            // switched on, and 6 arrives after the stop and is dropped.
            reading(1, 1);
            events.GetEvent<VideoSourceRecStartEvent>().Publish(canal);
            reading(2, 1.5);
            events.GetEvent<VideoSourceRecPauseEvent>().Publish(canal);
            reading(3, 1);
            // Without SlopeAutoStart the slope is stored as 0 until slope measuring is switched on.
            var common = _program.Get<SettingProvider<CommonSettings>>().Settings;
            common.SlopeAutoStart = false;
            events.GetEvent<CommonSettingsChangedEvent>().Publish(common);
            events.GetEvent<VideoSourceRecStartEvent>().Publish(canal);
            reading(4, 2);
            _projects.SlopeMeasureStarted = true;
            reading(5, 2.5);
            events.GetEvent<VideoSourceRecStopEvent>().Publish(canal);
            reading(6, 1);
            // This is the provider's shared settings object, so SlopeAutoStart is set back to true
            // for the settings test, which expects true.
            common.SlopeAutoStart = true;

            Assert.Equal(new[] { (2d, 1.5), (4d, 0d), (5d, 2.5) }, _canals.GetCanalSensorData(canal).Select(r => (r.Meter, r.Slope)));
        }

        [Fact]
        public void SettingsAreLoadedFromTheSeedAndReloadedAfterSaving()
        {
            var settings = _program.Get<ISettingService>();
            // These values come from the seed data the database is built from.
            Assert.Equal(("1280|720", 4000, "COM1", 9600), (settings.LoadSetting<VideoPlayerSettings>().Resulotion, settings.LoadSetting<VideoPlayerSettings>().Bitrate,
                settings.LoadSetting<ConnectionSettings>().Port, settings.LoadSetting<ConnectionSettings>().BaudRate));
            // OsdSettings as a whole needs WPF's Color (PresentationCore), which Mono lacks.
            Assert.Equal(new[] { "Date", "Time", "Position", "Slope", "ProjectName", "Street", "EntryFlue", "ExitFlue" },
                settings.GetSettingByKey<List<OsdItem>>("OsdSettings.OsdItems").Where(i => i.IsEnabled).Select(i => i.Key));

            var provider = _program.Get<SettingProvider<CommonSettings>>();
            var common = provider.Settings;
            // DefaultProjectFolder is the value the fixture saved, while the other three values
            // come from the seed.
            Assert.Equal((_program.Folder, 50, 1000, true), (common.DefaultProjectFolder, common.MotorSpeed, common.EncoderPulseInMeter, common.SlopeAutoStart));
            var video = _program.Get<SettingProvider<VideoPlayerSettings>>();
            // Saving does not change the provider's held settings until Refresh is called. Bitrate
            // 0 is read back as 0, not replaced by the seeded 4000.
            var saved = new VideoPlayerSettings { VideoDevice = "Kamera 2", Resulotion = "640|480", Bitrate = 0 };
            settings.SaveSetting(saved);
            Assert.Equal("1280|720", video.Settings.Resulotion);
            video.Refresh();
            Assert.Equal(("Kamera 2", "640|480", 0), (video.Settings.VideoDevice, video.Settings.Resulotion, video.Settings.Bitrate));
        }

        [Fact]
        public void PreDefinedValuesAreListedByType()
        {
            var values = _program.Get<IPreDefinedValueService>();
            // The seeded FlowDirection list comes back with its codes in this order.
            Assert.Equal(new[] { "AY", "TY" }, values.GetAllByType("FlowDirection").Select(v => v.Code));
            // Every choice list that the canal form requires is seeded, so a new database's first canal can be saved.
            Assert.All(new[] { "DuctDiameter", "DuctType", "ImagingReason", "ControlType", "Weather", "DuctProtection" },
                type => Assert.NotEmpty(values.GetAllByType(type)));
            var value = values.Add(new PreDefinedValue { ValueType = "SystemObservation", Code = "BAB", Value = "Boru ağzı bozuk" });
            // SystemObservation has no seeded entries, so Single finds only the new value.
            Assert.Equal(value.Id, values.GetAllByType("SystemObservation").Single().Id);
            value.Value = "Boru ağzı kırık";
            values.Update(value);
            Assert.Equal("Boru ağzı kırık", values.GetById(value.Id).Value);
            // Delete returns true, and the type's list is empty again afterwards.
            Assert.True(values.Delete(value));
            Assert.Empty(values.GetAllByType("SystemObservation"));
        }

        [Fact]
        public void ExcelReportsListEachCanal()
        {
            var project = NewProject("Excel Raporu");
            NewCanal(project.Id, "B1", "B2", 25.5);
            _projects.SetActiveCanal(NewCanal(project.Id, "B2", "B3", 40));
            // ActiveProject is read after the second canal is set active, so its Canal list holds
            // both canals.
            project = _projects.ActiveProject;
            // The ids are sorted, so the 25.5 m canal comes first in both reports.
            var writer = new ExcelWriterService(project, project.Canal.Select(c => c.Id).OrderBy(i => i).ToList());
            // Mono has no program here to open a saved workbook with: only that last step may fail.
            foreach (Action write in new Action[] { writer.WriteProgress, writer.WriteOverview })
            {
                // Record.Exception returns null when the write finishes. Otherwise only a
                // Win32Exception as the inner exception is accepted, and the assertion message
                // carries the full exception text.
                var opening = Record.Exception(write);
                Assert.True(opening == null || opening.InnerException is System.ComponentModel.Win32Exception, opening?.ToString());
            }

            // Reports go to Raporlar in the project folder, and spaces in the project name become
            // underscores in the file names.
            var folder = Path.Combine(project.Path, "Raporlar");
            using (var package = new ExcelPackage(new FileInfo(Path.Combine(folder, "Excel_Raporu_Icmal_Raporu.xlsx"))))
            {
                var sheet = package.Workbook.Worksheets["Icmal Raporu"];
                Assert.Equal(("Excel Raporu", "İstanbul", "Moda"), (sheet.Cells["A4"].Text, sheet.Cells["D4"].Text, sheet.Cells["G4"].Text));
                Assert.Equal(new[] { "No", "Cadde/Sokak", "Giriş Baca", "Çıkış Baca" }, new[] { "A5", "B5", "E5", "F5" }.Select(c => sheet.Cells[c].Text));
                // Row 7 holds the second canal and J6 the first canal's meter, so the data runs
                // from row 6 to row 7 for two canals. ToString("N") makes the expected number
                // follow the current culture, just as the cell text must.
                Assert.Equal(new[] { "2", "B2", "B3", "300", 40.0.ToString("N"), "02.05.2020" }, new[] { "A7", "E7", "F7", "H7", "I7", "K7" }.Select(c => sheet.Cells[c].Text));
                Assert.Equal(25.5.ToString("N"), sheet.Cells["J6"].Text);
                Assert.Equal(7, sheet.Dimension.End.Row);
            }
            using (var package = new ExcelPackage(new FileInfo(Path.Combine(folder, "Excel_Raporu_Hak_Edis_Raporu.xlsx"))))
            {
                var sheet = package.Workbook.Worksheets["Hak Edis Raporu"];
                Assert.Equal(("HAKEDİŞ NO", "Sıra"), (sheet.Cells["H3"].Text, sheet.Cells["A5"].Text));
                // In this report the first canal is on row 7 and the second on row 8, which is the
                // last row.
                Assert.Equal(new[] { "1", "Fatih", "Moda", "Gül Sokak", "B1", "B2", "Y", 25.5.ToString("N") }, new[] { "A7", "E7", "F7", "G7", "H7", "I7", "K7", "M7" }.Select(c => sheet.Cells[c].Text));
                Assert.Equal("2", sheet.Cells["A8"].Text);
                Assert.Equal(8, sheet.Dimension.End.Row);
            }
            // A report still held open by the spreadsheet program is not written, and the caller is told.
            using (new FileStream(Path.Combine(folder, "Excel_Raporu_Icmal_Raporu.xlsx"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // Assert.Throws matches the exact type, so the failure must be a plain Exception
                // wrapping the IOException.
                var failure = Assert.Throws<Exception>(() => writer.WriteProgress());
                Assert.StartsWith("İcmal raporu oluşturulamadı", failure.Message);
                Assert.IsType<IOException>(failure.InnerException);
            }
        }

        [Fact]
        public void PdfPagesCarryTheProjectInformationAndThePipeObservations()
        {
            // PdfWriterService.Write as far as Mono goes: its photo pages need WPF's resources.
            var project = NewProject("PDF Raporu");
            _projects.SetActiveCanal(NewCanal(project.Id, "B7", "B8", 30));
            var canal = _projects.GetActiveCanal();
            // The canal handed to the writers carries the active project, and the first page must
            // show that project's name and city.
            canal.Project = _projects.ActiveProject;
            // Two observations in section 1, with Ids 1 and 2 and positions 3.5 and 12.25.
            var data = new[] { ("BAB", "Boru ağzı bozuk", 3.5), ("KOK", "Kök girişi", 12.25) }.Select((o, i) => new ObservationPipeLineData
            { SectionNo = 1, Id = i + 1, Code = o.Item1, Desc = o.Item2, Position = o.Item3 }).ToList();

            var path = Path.Combine(_program.Folder, "rapor.pdf");
            using (var stream = new FileStream(path, FileMode.Create))
            {
                var document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
                var writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                document.Open();
                var reader = new RenriNix.Desktop.Services.Pdf.PdfProjectInfoWriter().Write(canal);
                // The reader's first page is drawn at the origin of page one, and the observation
                // writer's text is then expected on the next page.
                writer.DirectContent.AddTemplate(writer.GetImportedPage(reader, 1), 0, 0);
                new ObservationPipeLineWriter(document, reader, writer, canal, data, 400, 10, 0.75, 115).Write();
                document.Close();
            }

            // Needs pdftotext on the path. "-layout" keeps the text in page layout, and "-" sends
            // it to standard output.
            var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + path + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
            // pdftotext ends each page with a form feed, so splitting on it gives one string per
            // page.
            var pages = pdftotext.StandardOutput.ReadToEnd().Split('\f');
            Assert.Contains("PDF Raporu", pages[0]);
            Assert.Contains("İstanbul", pages[0]);
            // 12.25 is formatted with "N" for the current culture, as in the Excel test.
            foreach (var text in new[] { "PDF Raporu", "B7", "B8", "BAB", "Boru ağzı bozuk", "Kök girişi", 12.25.ToString("N") })
                Assert.Contains(text, pages[1]);
        }
    }
}
