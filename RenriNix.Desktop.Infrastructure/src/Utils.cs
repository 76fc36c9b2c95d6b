using System.IO;
using System.Linq;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.Infrastructure
{
    /// <summary>
    /// File and folder helpers for projects and canals, and the licence the program runs under.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// No code reads a licence, so the program runs as Demo.
        /// </summary>
        public static LicenseData License { get; } = new LicenseData { Type = LicenseType.Demo };

        public static bool IsDemo => License.Type == LicenseType.Demo;

        public static void CreateFolder(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static void DeleteFolder(string path)
        {
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                Directory.Delete(path, true);
        }

        public static void DeleteFile(string path)
        {
            if (IsExistFile(path))
                File.Delete(path);
        }

        public static bool IsExistFile(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }

        public static string RemoveIllegalFileNameChars(string fileName)
        {
            var illegal = Path.GetInvalidFileNameChars();
            return new string(fileName.Where(c => !illegal.Contains(c)).ToArray());
        }

        /// <summary>
        /// The canal's own folder inside the project folder, named by its CanalId; made when missing.
        /// </summary>
        public static DirectoryInfo GetCanalFolder(Project project, Canal canal)
        {
            return Directory.CreateDirectory(Path.Combine(project.Path, canal.CanalId.ToString()));
        }

        /// <summary>
        /// The project's report folder; made when missing.
        /// </summary>
        public static DirectoryInfo GetProjectReportFolder(Project project)
        {
            return Directory.CreateDirectory(Path.Combine(project.Path, "Raporlar"));
        }
    }
}
