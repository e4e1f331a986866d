using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using SingingTool.Const;

namespace SingingTool.Model
{
    /// <summary>
    /// Reads and writes the project file (.svip): the ProjectVersion string that wrote it, then
    /// the binary-serialized AppModel. While a project is open its file stays open, unshared, in
    /// AppModel.ProjectFileStream, so a second opener finds it occupied.
    /// </summary>
    public static class ProjectModelFileMgr
    {
        /// <summary>
        /// Returns the model with its file kept open, or null with occupied set when the file is
        /// held open elsewhere, or with higherVersion set when a newer version wrote it.
        /// </summary>
        public static AppModel ReadModelFile(string filePath, out bool higherVersion, out bool occupied)
        {
            higherVersion = false;
            occupied = false;
            FileStream stream;
            try
            {
                stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException e) when (!(e is FileNotFoundException || e is DirectoryNotFoundException))
            {
                occupied = true;
                return null;
            }

            try
            {
                string version;
                using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
                {
                    version = reader.ReadString();
                }
                if (Version.Parse(version) > Version.Parse(ToolConstValues.ProjectVersion))
                {
                    higherVersion = true;
                    stream.Close();
                    return null;
                }
                var formatter = new BinaryFormatter { Binder = new AssemblyChangedDeserializationBinder() };
                var model = (AppModel)formatter.Deserialize(stream);
                model.ProjectFilePath = filePath;
                model.ProjectFileStream = stream;
                return model;
            }
            catch (Exception)
            {
                stream.Close();
                throw;
            }
        }

        /// <summary>
        /// Writes the model to filePath and keeps that file open as the model's project file; a
        /// file that the model held before under another path is closed.
        /// </summary>
        public static void WriteModelFile(AppModel model, string filePath)
        {
            byte[] content;
            using (var buffer = new MemoryStream())
            {
                using (var writer = new BinaryWriter(buffer, Encoding.UTF8, true))
                {
                    writer.Write(ToolConstValues.ProjectVersion);
                }
                new BinaryFormatter().Serialize(buffer, model);
                content = buffer.ToArray();
            }

            var stream = model.ProjectFileStream;
            if (stream == null || Path.GetFullPath(stream.Name) != Path.GetFullPath(filePath))
            {
                var newStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                stream?.Close();
                stream = newStream;
            }
            stream.SetLength(0);
            stream.Write(content, 0, content.Length);
            stream.Flush(true);
            model.ProjectFilePath = filePath;
            model.ProjectFileStream = stream;
        }
    }
}
