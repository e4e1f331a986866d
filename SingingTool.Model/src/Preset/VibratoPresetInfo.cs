namespace SingingTool.Model.Preset
{
    /// <summary>
    /// A vibrato shape saved under a name.
    /// </summary>
    public class VibratoPresetInfo
    {
        public string Name { get; set; }

        public VibratoStyle VibratoStyle { get; set; }
    }
}
