using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using SingingTool.Const;

namespace SingingTool.Library
{
    /// <summary>
    /// Persistent string settings of one kind: each subclass keeps its keys in a JSON file named
    /// after the subclass in the application's folder under the user's local application data.
    /// The file is read when the object is built and written by Save.
    /// </summary>
    public abstract class Settings
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly string _filePath;

        protected Settings()
        {
            _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                ToolConstValues.AppName, GetType().Name + ".json");
            if (File.Exists(_filePath))
            {
                _values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(_filePath));
            }
        }

        /// <summary>
        /// Returns defaultValue when the key has never been set.
        /// </summary>
        protected string Get(string key, string defaultValue)
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        protected void Set(string key, string value)
        {
            lock (_values)
            {
                _values[key] = value;
            }
        }

        public void Save()
        {
            lock (_values)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                File.WriteAllText(_filePath, JsonSerializer.Serialize(_values));
            }
        }
    }
}
