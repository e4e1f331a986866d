using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SingingTool.Library;
using SingingTool.Model;
using SingingTool.Model.Extensions;
using SingingTool.Model.Line;
using SingingTool.Model.Preset;

namespace SingingTool.Controller
{
    /// <summary>
    /// The vibrato presets: the protected defaults shipped in DefaultVibratoPresets.json beside
    /// the program, then the user's own, which are kept in the settings.
    /// </summary>
    public class VibratoPresetController
    {
        public static VibratoPresetController Instance { get; } = new VibratoPresetController();

        private const string DefaultPresetsFileName = "DefaultVibratoPresets.json";

        private readonly List<VibratoPresetInfo> _defaultPresets;
        private readonly List<VibratoPresetInfo> _userPresets;
        private readonly VibratoPresetSettings _settings = new VibratoPresetSettings();

        private VibratoPresetController()
        {
            _defaultPresets = Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, DefaultPresetsFileName)));
            _userPresets = Parse(_settings.UserPresetsJson);
        }

        public IReadOnlyList<VibratoPresetInfo> VibratoPresetList => _defaultPresets.Concat(_userPresets).ToList();

        /// <summary>
        /// The first default is the one a vibrato without curves starts from.
        /// </summary>
        public int GetIndexOfDefaultPreset()
        {
            return 0;
        }

        public bool IsDefaultPresetName(string name)
        {
            return _defaultPresets.Any(p => p.Name == name);
        }

        public bool IsPresetExists(string name)
        {
            return GetIndexOfPreset(name) >= 0;
        }

        /// <summary>
        /// -1 for an unknown name.
        /// </summary>
        public int GetIndexOfPreset(string name)
        {
            return VibratoPresetList.ToList().FindIndex(p => p.Name == name);
        }

        /// <summary>
        /// Removes a user preset; the defaults stay.
        /// </summary>
        public void RemovePresetInfo(string name)
        {
            if (_userPresets.RemoveAll(p => p.Name == name) > 0)
            {
                Save();
            }
        }

        /// <summary>
        /// Appends a user preset at the end of the list.
        /// </summary>
        public void AddPresetInfo(VibratoPresetInfo info)
        {
            _userPresets.Add(info);
            Save();
        }

        private void Save()
        {
            _settings.UserPresetsJson = JsonConvert.SerializeObject(_userPresets.Select(p => new PresetData
            {
                Name = p.Name,
                IsAntiPhase = p.VibratoStyle.IsAntiPhase,
                AmpLine = ToPoints(p.VibratoStyle.AmpLine),
                FreqLine = ToPoints(p.VibratoStyle.FreqLine),
            }));
        }

        private static List<VibratoPresetInfo> Parse(string json)
        {
            return JsonConvert.DeserializeObject<List<PresetData>>(json).Select(d => new VibratoPresetInfo
            {
                Name = d.Name,
                VibratoStyle = new VibratoStyle { IsAntiPhase = d.IsAntiPhase, AmpLine = ToLine(d.AmpLine), FreqLine = ToLine(d.FreqLine) },
            }).ToList();
        }

        /// <summary>
        /// The points between the line's two bound nodes, as [pos, value] pairs.
        /// </summary>
        private static int[][] ToPoints(LineParam line)
        {
            var points = new List<int[]>();
            for (var node = line.Begin.Next; node != line.End.Previous; node = node.Next)
            {
                points.Add(new[] { node.Value.Pos, node.Value.Value });
            }
            return points.ToArray();
        }

        private static LineParam ToLine(int[][] points)
        {
            LineParam line = LineParamExtensions.BuildBoundedLineParam(VibratoStyle.MinValue);
            foreach (var point in points)
            {
                line.InsertBeforeTheNode(line.End.Previous, new LineParamNode(point[0], point[1]));
            }
            return line;
        }

        /// <summary>
        /// A preset as it is written in the JSON files.
        /// </summary>
        private class PresetData
        {
            public string Name { get; set; }

            public bool IsAntiPhase { get; set; }

            public int[][] AmpLine { get; set; }

            public int[][] FreqLine { get; set; }
        }

        /// <summary>
        /// The user's presets, saved in VibratoPresetSettings.json with the other settings.
        /// </summary>
        private class VibratoPresetSettings : Settings
        {
            public string UserPresetsJson
            {
                get { return Get("UserPresets", "[]"); }
                set { Set("UserPresets", value); Save(); }
            }
        }
    }
}
