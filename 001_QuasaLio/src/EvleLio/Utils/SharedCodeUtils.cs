// EvleLio.Utils as the Android head calls it: where the app's SQLite database lives, the copy of the
// bundled database into that folder, and the message printer of FileUtility.
using System;
using System.IO;

namespace EvleLio.Utils
{
    public class SharedCodeUtils
    {
        public static SharedCodeUtils Instance { get; } = new SharedCodeUtils();

        /// <summary>The database file (Constants.DataBaseFileName) in the app's private Personal folder.</summary>
        public string DatabasePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), talrerio.im.Utility.Constants.DataBaseFileName);

        /// <summary>Writes the bundled database read by <paramref name="reader"/> to the database folder
        /// (its <paramref name="folderName"/> subfolder if given) when no database file is there yet.</summary>
        public static void CopySqliteFileToSharedFolder(BinaryReader reader, string folderName)
        {
            var path = Path.Combine(Path.GetDirectoryName(Instance.DatabasePath), folderName, Path.GetFileName(Instance.DatabasePath));
            if (File.Exists(path))
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                var buffer = new byte[4096];
                int length;
                while ((length = reader.Read(buffer, 0, buffer.Length)) > 0)
                    writer.Write(buffer, 0, length);
            }
        }
    }

    public static class Common
    {
        public static void PrintMessage(string message) => Console.WriteLine(message);
    }
}
