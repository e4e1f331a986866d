using System.Collections.Generic;

namespace SingingTool.Model.Sample
{
    /// <summary>
    /// A sample project listed in SampleDes.json: its file name under Resource/Samples (without
    /// .svip) and the skills its guidance steps through.
    /// </summary>
    public class SampleInfo
    {
        public string ProjectFileName { get; set; }

        /// <summary>
        /// The picture shown in the sample list; set from the file name, not read from the JSON.
        /// </summary>
        public string SampleImg { get; set; }

        public IList<SampleSkill> Skills { get; set; } = new List<SampleSkill>();
    }
}
