using System;
using System.IO;
using System.IO.Compression;

namespace Valnebex.Xna.Toolkit.Archive
{
    /// <summary>
    /// Reads resources from a zip archive next to the program, or from files beside the program, in
    /// the order <see cref="AccessMode"/> gives. Names match without regard to case or to '/' and '\'.
    /// </summary>
    public class ArchiveManager
    {
        private readonly string archivePath;
        private ZipArchive keptArchive;

        public ArchiveAccessMode AccessMode { get; set; }

        public ArchiveManager(string fileName)
        {
            archivePath = Path.Combine(AppContext.BaseDirectory, fileName);
        }

        /// <summary>
        /// Opens a resource; throws <see cref="FileNotFoundException"/> when no source has it.
        /// </summary>
        public Stream OpenStream(string path)
        {
            string name = Normalize(path);
            Stream stream;
            switch (AccessMode)
            {
                case ArchiveAccessMode.ArchiveFirst:
                    stream = OpenEntry(name) ?? OpenFile(name);
                    break;
                case ArchiveAccessMode.DirectFileFirst:
                    stream = OpenFile(name) ?? OpenEntry(name);
                    break;
                default:
                    stream = OpenEntry(name);
                    break;
            }
            return stream ?? throw new FileNotFoundException("Resource not found: " + path, path);
        }

        private static string Normalize(string path)
        {
            return string.Join("/", path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private Stream OpenEntry(string name)
        {
            // Keep opens the archive on first use and holds it; the other modes open it per request.
            if (AccessMode == ArchiveAccessMode.Keep)
                return ReadEntry(keptArchive ??= ZipFile.OpenRead(archivePath), name);
            if (!File.Exists(archivePath))
                return null;
            using (var archive = ZipFile.OpenRead(archivePath))
                return ReadEntry(archive, name);
        }

        private static Stream ReadEntry(ZipArchive archive, string name)
        {
            foreach (var entry in archive.Entries)
            {
                if (entry.Name.Length == 0 || !string.Equals(Normalize(entry.FullName), name, StringComparison.OrdinalIgnoreCase))
                    continue;
                // Copied out, so the stream is seekable and independent of the archive.
                var stream = new MemoryStream((int)entry.Length);
                using (var source = entry.Open())
                    source.CopyTo(stream);
                stream.Position = 0;
                return stream;
            }
            return null;
        }

        private static Stream OpenFile(string name)
        {
            // Each folder and the file are matched without regard to case, one level at a time.
            string path = AppContext.BaseDirectory;
            foreach (string part in name.Split('/'))
            {
                if (!Directory.Exists(path))
                    return null;
                path = Array.Find(Directory.GetFileSystemEntries(path),
                    e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                if (path == null)
                    return null;
            }
            return File.Exists(path) ? File.OpenRead(path) : null;
        }
    }
}
