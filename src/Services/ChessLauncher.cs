/*
 * Launches the external chess*.exe program for the given uwi. The executable is located once and
 * its path is cached in a text file under the user's roaming AppData folder. GetExePath prefers
 * the cached path while that file still exists, otherwise searches fixed drives and, failing that,
 * asks the user with a file dialog; whatever is found is saved for next time. Failures during
 * searching and caching are swallowed, and only a failed process start is reported to the user.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace analytic.WPF.Services
{
    /// <summary>Открытие Шахматки из Аналитика</summary>
    public static class ChessLauncher
    {
        private static readonly string[] FolderNames = { "оникс", "onyx", "onix" };

        private static string PathFile
        {
            get
            {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "analytic", "chess_path.txt");
            }
        }

        /// <summary>Открыть выбранную скважину в Шахматке</summary>
        public static void Open(string uwi)
        {
            var exe = GetExePath();
            if (string.IsNullOrEmpty(exe))
                return;

            try
            {
                // Embedded double quotes are backslash-escaped inside the quoted argument, so uwi
                // A"1 gives -uwi "A\"1"; a null uwi becomes an empty quoted argument.
                Process.Start(exe, "-uwi \"" + (uwi ?? "").Replace("\"", "\\\"") + "\"");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Не удалось запустить Шахматку");
            }
        }

        private static string GetExePath()
        {
            var saved = ReadSaved();
            if (!string.IsNullOrEmpty(saved) && File.Exists(saved))
                return saved;

            // Ask runs only when the search finds nothing; a cancelled dialog returns null, which
            // is not saved and makes Open return quietly.
            var found = Search() ?? Ask();
            if (!string.IsNullOrEmpty(found))
                Save(found);

            return found;
        }

        /// <summary>Поиск на всех дисках по имени папки</summary>
        private static string Search()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                // Only fixed, ready drives are scanned, and on them only the top-level folders
                // whose lowercase name contains one of FolderNames.
                if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
                    continue;

                string[] dirs;
                try { dirs = Directory.GetDirectories(drive.RootDirectory.FullName); }
                catch { continue; }

                foreach (var dir in dirs)
                {
                    var name = Path.GetFileName(dir).ToLowerInvariant();
                    if (!FolderNames.Any(n => name.Contains(n)))
                        continue;

                    var found = FindExe(dir);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first search that returns the first chess*.exe in dir, then in its subfolders in
        /// the order the file system lists them; an unreadable folder ends that branch with null.
        /// </summary>
        private static string FindExe(string dir)
        {
            try
            {
                var files = Directory.GetFiles(dir, "chess*.exe");
                if (files.Length > 0)
                    return files[0];
            }
            catch { return null; }

            try
            {
                foreach (var sub in Directory.GetDirectories(dir))
                {
                    var found = FindExe(sub);
                    if (found != null)
                        return found;
                }
            }
            catch { }

            return null;
        }

        private static string Ask()
        {
            var dialog = new OpenFileDialog
            {
                Title = "Укажите путь к приложению ОНИКС Шахматка",
                Filter = "Шахматка (chess*.exe)|chess*.exe|Программы (*.exe)|*.exe"
            };

            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private static string ReadSaved()
        {
            try
            {
                // Trim drops surrounding whitespace such as a trailing newline, which would
                // otherwise make the File.Exists check in GetExePath fail.
                return File.Exists(PathFile) ? File.ReadAllText(PathFile).Trim() : null;
            }
            catch { return null; }
        }

        private static void Save(string exe)
        {
            try
            {
                // The analytic folder may not exist on first use, so it is created before writing.
                Directory.CreateDirectory(Path.GetDirectoryName(PathFile));
                File.WriteAllText(PathFile, exe);
            }
            catch { }
        }
    }
}
