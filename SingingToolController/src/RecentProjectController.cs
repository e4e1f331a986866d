using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace SingingTool.Controller
{
    /// <summary>
    /// One entry of the recent projects list.
    /// </summary>
    public class RecentProjectInfo
    {
        public string FilePath { get; set; }
    }

    /// <summary>
    /// The projects opened or saved last, newest first, kept as JSON in
    /// AppConfig.RecentProjectListJsonStr.
    /// </summary>
    public class RecentProjectController : BaseController
    {
        private const int MaxRecentProjectCount = 10;

        public static RecentProjectController Instance { get; } = new RecentProjectController();

        private RecentProjectController() : base()
        {
        }

        public List<RecentProjectInfo> RecentProjectList
        {
            get
            {
                string json = Model.AppConfig.Default.RecentProjectListJsonStr;
                return string.IsNullOrEmpty(json) ? new List<RecentProjectInfo>() : JsonConvert.DeserializeObject<List<RecentProjectInfo>>(json);
            }
        }

        /// <summary>
        /// Puts the current project's file first; a project never saved is not listed.
        /// </summary>
        public void UpdateRecentProject()
        {
            string path = AppModel.ProjectFilePath;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            path = Path.GetFullPath(path);
            List<RecentProjectInfo> list = RecentProjectList;
            list.RemoveAll(p => p.FilePath == path);
            list.Insert(0, new RecentProjectInfo() { FilePath = path });
            if (list.Count > MaxRecentProjectCount)
            {
                list.RemoveRange(MaxRecentProjectCount, list.Count - MaxRecentProjectCount);
            }
            Model.AppConfig.Default.RecentProjectListJsonStr = JsonConvert.SerializeObject(list);
        }
    }
}
