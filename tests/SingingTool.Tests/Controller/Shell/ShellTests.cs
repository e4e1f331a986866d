/*
 * Tests the shell-level controllers (logging, preferences, demo install, backup, recent projects,
 * AI interaction, login, update check, feedback and the guidance sample) against the shared
 * AppController singleton. The constructor resets the app model before each test, and several
 * tests reset it again at the end, because every controller reads the same model and
 * configuration. Window managers and the backup timer are replaced by nested fakes, so dialogs
 * only record what they would show and timer ticks happen only when a test fires them. Where a
 * test changes static event subscriptions or preferences, it undoes them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AzureToolKit.Core;
using Microsoft.WindowsAzure.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SingingTool.Const;
using SingingTool.Controller;
using SingingTool.Controller.Interface;
using SingingTool.Controller.NoteAct;
using SingingTool.Controller.Util;
using SingingTool.Library;
using SingingTool.Library.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.AITrigger;
using SingingTool.Model.Sample;
using Xunit;
using ITimer = SingingTool.Library.ITimer;

namespace SingingTool.Tests.Controller.Shell
{
    public class ShellTests
    {
        /// <summary>
        /// A timer that ticks only when Fire is called; Start and Stop just flip Running, which
        /// tests read to see whether backup is scheduled.
        /// </summary>
        private class ManualTimer : ITimer
        {
            public event EventHandler Elapsed;

            public TimeSpan Interval { get; set; }

            public bool Running;

            public void Start() => Running = true;

            public void Stop() => Running = false;

            public void Fire() => Elapsed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// One fake for all four window interfaces. Each window shown appends a tag to Shown in
        /// call order, and the feedback dialog returns FeedbackJson with both boxes set from
        /// UploadProject.
        /// </summary>
        private class Windows : ILoginWinMgr, ISettingCleanerForUserLogout, IUpdateWinMgr, IFeedbackWinMgr
        {
            public List<string> Shown = new List<string>();

            public string FeedbackJson;
            public bool UploadProject;

            public string ShowFeedbackWindow(out bool isProjectUploadChecked, out bool isUserEmailChecked)
            {
                isProjectUploadChecked = isUserEmailChecked = UploadProject;
                return FeedbackJson;
            }

            public void ShowLoginWindow()
            {
                Shown.Add("login");
                // Logging in stores a token that expires in a day, which is what IsLogin needs to
                // report true.
                AccountConfig.Default.Token = "token";
                AccountConfig.Default.TokenExpireTime = DateTime.Now.AddDays(1);
            }

            public void ShowLogoutWindow() => Shown.Add("logout");

            public void CleanSettings() => Shown.Add("clean");

            /// <summary>
            /// Records the forced flag and the URL as one string, e.g. "True u2.2.0", which the
            /// update theory compares against.
            /// </summary>
            public void ShowUpdateWindow(bool isForce, string updateUrl) => Shown.Add(isForce + " " + updateUrl);
        }

        private static AppController App => AppController.Instance;

        public ShellTests()
        {
            // Every test starts from an empty project, since xUnit builds a new instance of the
            // class for each test.
            App.NewAppModel("");
        }

        /// <summary>
        /// Adds notes to the active track through the history manager, so the change goes into undo
        /// history as a user edit does.
        /// </summary>
        private static void AddNotes(params Note[] notes)
        {
            var action = new NoteAction();
            action.AddNotes(notes, App.GetActiveSingingTrack() as SingingTrack);
            Assert.True(HistoryMgr.Instance.DoAction(action));
        }

        [Fact]
        public void LogReceivesOpenExceptionAndCloseEntries()
        {
            // A fresh marker picks out this run's entry among log files kept from earlier runs.
            string marker = Guid.NewGuid().ToString("N");
            var log = LogController.Instance;
            log.InitWhenAppStart();
            log.LogAppOpen();
            log.LogException(marker, "detail");
            // An exception entry with null text must be accepted without throwing.
            log.LogException(null);
            log.LogAppClose();
            log.FlushAndTearDown();
            // Entries after the tear-down are kept for the next start, without throwing.
            log.LogEnterMainWin();

            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ToolConstValues.AppName, "Log");
            string text = string.Concat(Directory.GetFiles(folder, "*.log").Select(File.ReadAllText));
            // The open entry must come before the marked exception and the close entry after it,
            // so entries are expected in call order.
            int at = text.IndexOf("[Exception] " + marker);
            Assert.True(at > 0);
            Assert.Contains("[AppOpen] " + ToolConstValues.ClientVersion, text.Substring(0, at));
            Assert.Contains("[AppClose]", text.Substring(at));
        }

        /// <summary>
        /// The advanced page's boxes take a tempo and beat as the tempo and beat dialogs do, and a
        /// backup interval that the timer takes.
        /// </summary>
        [Fact]
        public void PreferencePagesTakeOnlyValuesTheProgramCanUse()
        {
            var prefs = PreferenceController.Instance;
            string tempo = nameof(SingingTool.Model.AppConfig.DefaultTempoValue);
            string beat = nameof(SingingTool.Model.AppConfig.DefaultBeatXValue);
            string backup = nameof(SingingTool.Model.AppConfig.AutoBackupIntervalInMinute);
            // Tempo: 20 and 300 are accepted; 0 and the fraction 300.5 are refused.
            Assert.Equal(new[] { false, true, true, false }, new[] { "0", "20", "300", "300.5" }.Select(t => prefs.CanTakeSetting(tempo, t)));
            // Beat: 1 and 255 are accepted; 0 and 256 are refused.
            Assert.Equal(new[] { false, true, true, false }, new[] { "0", "1", "255", "256" }.Select(t => prefs.CanTakeSetting(beat, t)));
            // Backup interval: 1 and 71582 are accepted; a negative value, 0, 71583 and
            // non-numeric text are refused.
            Assert.Equal(new[] { false, false, true, true, false, false }, new[] { "-3", "0", "1", "71582", "71583", "x" }.Select(t => prefs.CanTakeSetting(backup, t)));
        }

        /// <summary>
        /// Guidance installs its demo through SetAppModel, as New does.
        /// </summary>
        [Fact]
        public void ADemoReplacesTheOpenProjectAsNewDoes()
        {
            using var folder = new SampleProject();
            string path = folder.PathOf("song.svip");
            Assert.True(App.SaveAppProjectFile(path));
            // An unsaved edit is made, so the assertions show the demo replaced it and left an
            // empty history on its save point.
            AddNotes(new Note(0, 480, 60));

            new DemoInstaller().Install();

            Assert.True(HistoryMgr.Instance.IsOnSavePoint());
            Assert.True(App.IsUndoListEmpty());
            // The file saved before the demo still opens afterwards.
            Assert.True(App.OpenAppProjectFile(path, out _));
            App.NewAppModel("");
        }

        /// <summary>
        /// This subclass exists only to call BaseController's SetAppModel from the test.
        /// </summary>
        private sealed class DemoInstaller : BaseController
        {
            public void Install() => SetAppModel((SingingTool.Model.AppModel)AppController.Instance.BuildDefaultAppModel());
        }

        [Fact]
        public void BackupIsWrittenOnTheIntervalRecoveredAtNextOpenAndDeleted()
        {
            using var folder = new SampleProject();
            string path = folder.PathOf("song.svip");
            var config = SingingTool.Model.AppConfig.Default;
            config.IsAutoBackup = true;
            config.AutoBackupIntervalInMinute = 2;
            var backup = BackupController.Instance;
            var timer = new ManualTimer();
            // The manual timer is set before DoWorkWithBackupConfig, which is expected to start it
            // with the configured two-minute interval.
            backup.BackupTimer = timer;
            Assert.True(App.SaveAppProjectFile(path));
            // Removes any backup left by an earlier run, so detection starts from none.
            backup.DeleteBackupFile();
            backup.DoWorkWithBackupConfig();
            Assert.True(timer.Running);
            Assert.Equal(TimeSpan.FromMinutes(2), timer.Interval);

            // Nothing to back up while the project equals its file.
            timer.Fire();
            Assert.False(backup.DetectExistBackupFile(out _));
            // After an edit the project differs from its file, so the next tick writes a backup;
            // the project path stays unchanged.
            AddNotes(new Note(0, 480, 60));
            timer.Fire();
            Assert.Equal(path, App.AppModel.ProjectFilePath);

            // The next start opens the project as saved, and finds its backup.
            App.NewAppModel("");
            // Opening the saved file shows the empty project, while detection still finds the
            // backed-up model holding the note.
            Assert.True(App.OpenAppProjectFile(path, out _));
            Assert.Empty(App.GetActiveSingingTrack().ReadOnlyNoteList);
            Assert.True(backup.DetectExistBackupFile(out IAppModel found));
            // Recovery keeps the original file path but leaves the project off its save point, so
            // it must be saved to keep the note.
            backup.RecoverBackupModel(found);
            Assert.Single(App.GetActiveSingingTrack().ReadOnlyNoteList);
            Assert.Equal(path, App.AppModel.ProjectFilePath);
            Assert.False(HistoryMgr.Instance.IsOnSavePoint());
            Assert.True(App.SaveAppProjectFile(path));

            backup.DeleteBackupFile();
            Assert.False(backup.DetectExistBackupFile(out _));
            config.IsAutoBackup = false;
            // With backup turned off, the same call stops the timer.
            backup.DoWorkWithBackupConfig();
            Assert.False(timer.Running);
            App.NewAppModel("");
        }

        [Fact]
        public void RecentProjectsAreNewestFirstAfterSaveAndOpen()
        {
            using var folder = new SampleProject();
            // An empty stored list, so the recent list holds only this test's files.
            SingingTool.Model.AppConfig.Default.RecentProjectListJsonStr = "";
            var recent = RecentProjectController.Instance;
            recent.UpdateRecentProject();
            Assert.Empty(recent.RecentProjectList);

            Assert.True(App.SaveAppProjectFile(folder.PathOf("a.svip")));
            Assert.True(App.SaveAppProjectFile(folder.PathOf("b.svip")));
            // Saving adds entries newest first.
            Assert.Equal(new[] { folder.PathOf("b.svip"), folder.PathOf("a.svip") }, recent.RecentProjectList.Select(p => p.FilePath));
            // As MainWindow.OpenProjectFile does after each open; a opened again moves to the top.
            foreach (string name in new[] { "a.svip", "b.svip", "a.svip" })
            {
                App.NewAppModel("");
                Assert.True(App.OpenAppProjectFile(folder.PathOf(name), out _));
                recent.UpdateRecentProject();
            }

            // Trace: opening a, b and then a again leaves a on top and b below it, with no second
            // entry for a.
            Assert.Equal(new[] { folder.PathOf("a.svip"), folder.PathOf("b.svip") }, recent.RecentProjectList.Select(p => p.FilePath));
            App.NewAppModel("");
        }

        [Fact]
        public void AIInteractionSwitchIsSavedAndToldOnce()
        {
            var preference = PreferenceController.Instance;
            // Starts from on, so the single switch below turns it off.
            preference.ChangeAIInteractiveSetting(true);
            int changes = 0;
            EventHandler<ToolEventArgs> count = (s, e) => changes++;
            PreferenceController.PreferenceSettingChangedEvent += count;
            try
            {
                preference.SwitchAIInteractiveSetting();
                // Setting off when it is already off must raise no second event, so one change is
                // counted in all.
                preference.ChangeAIInteractiveSetting(false);
                Assert.Equal(1, changes);
                // A freshly built AppConfig is read to see the stored value, not only the one held
                // in memory.
                Assert.False(new SingingTool.Model.AppConfig().AIInteractiveSetting);
            }
            finally
            {
                PreferenceController.PreferenceSettingChangedEvent -= count;
                preference.ChangeAIInteractiveSetting(true);
            }
        }

        [Fact]
        public void OpenedProjectFaultsReachTheSingerOnlyWhileAIInteractionIsOn()
        {
            var raised = new List<AITriggerEventType>();
            EventHandler<ToolEventArgs> record = (s, e) => raised.Add(((AITriggerEvent)e.Param).EventType);
            AITriggerController.TriggerEvent += record;
            try
            {
                var trigger = AITriggerController.Instance;
                // With no notes the opened project reports no error; two overlapping notes (the
                // second starts at 240, inside the first's 0..480) report an overlap.
                trigger.TriggerOpenProjectFinishedEvent();
                AddNotes(new Note(0, 480, 60), new Note(240, 480, 62));
                trigger.TriggerOpenProjectFinishedEvent();
                Assert.Equal(new[] { AITriggerEventType.LoadWithoutError, AITriggerEventType.LoadWithOverlapedNote }, raised);

                // With the setting off, neither the auto-breath trigger nor the new-project
                // trigger adds an event, so the count stays at 2.
                PreferenceController.Instance.ChangeAIInteractiveSetting(false);
                trigger.NotifySetAutoBreath();
                trigger.CreateNewProjectTriggerEvent();
                Assert.Equal(2, raised.Count);
            }
            finally
            {
                AITriggerController.TriggerEvent -= record;
                PreferenceController.Instance.ChangeAIInteractiveSetting(true);
            }
        }

        [Fact]
        public void LoginNeedsAStoredTokenThatHasNotExpiredAndLogoutClearsIt()
        {
            var windows = new Windows();
            UserController.LoginWinMgr = windows;
            UserController.SettingCleanerForUserLogout = windows;
            var account = AccountConfig.Default;
            var user = UserController.Instance;
            account.Token = "token";
            // A token that expired a minute ago does not count as logged in, and neither does an
            // empty token with a valid expiry.
            account.TokenExpireTime = DateTime.Now.AddMinutes(-1);
            Assert.False(user.IsLogin);
            account.Token = "";
            account.TokenExpireTime = DateTime.Now.AddDays(1);
            Assert.False(user.IsLogin);

            user.DoLogin();
            Assert.True(user.IsLogin);
            // Logout shows its window and then runs the setting cleaner, in that order.
            user.DoLogout();
            Assert.False(user.IsLogin);
            Assert.Equal(new[] { "login", "logout", "clean" }, windows.Shown);
            // A new AccountConfig reads back the stored token, which logout cleared.
            Assert.Equal("", new AccountConfig().Token);
        }

        [Theory]
        [InlineData("2.2.0", "2.2.0", "True u2.2.0")]
        [InlineData("2.1.0", "2.2.0", "False u2.2.0")]
        [InlineData("2.1.0", "2.1.0", null)]
        public async Task UpdateCheckShowsForcedOptionalOrNoUpdate(string lowestClient, string latestClient, string shown)
        {
            string connection = SingingTool.Model.AppConfig.Default.AzureStorageConnectionString;
            // Deleting the version table leaves only the three rows inserted below.
            await CloudStorageAccount.Parse(connection).CreateCloudTableClient().GetTableReference("VersionInfo").DeleteIfExistsAsync();
            var versions = new VersionControl(connection);
            // A row under "1.0" with client "9.0.0"; the third case shows nothing, so this row is
            // expected not to force an update.
            await versions.InsertOrUpdateVersion("1.0", "9.0.0", "old service");
            await versions.InsertOrUpdateVersion("2.0", lowestClient, "u" + lowestClient);
            await versions.InsertOrUpdateVersion("2.0", latestClient, "u" + latestClient);
            var windows = new Windows();
            UpdateController.UpdateWindowMgr = windows;

            // As MainWindow.DetectUpdateAsync does.
            var update = UpdateController.Instance;
            if (await update.CheckNeedUpdateAsync(CancellationToken.None))
            {
                // The URL is fetched before the forced window is shown, so that window receives
                // it.
                await update.GetUpdateUrl();
                update.ShowUpdateInfoAsync(true);
            }
            else if (await update.HasNewVersionClient())
            {
                update.ShowUpdateInfoAsync(false);
            }

            Assert.Equal(shown == null ? new string[0] : new[] { shown }, windows.Shown);
        }
    
        /// <summary>
        /// The stand-in service of SINGING_SERVICE_URL keeps what it is sent in
        /// SINGING_SERVICE_FEEDBACK_DIR. The project and the e-mail address go only when their
        /// boxes are checked.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task FeedbackIsStoredByTheServiceWithTheProjectWhenAsked(bool uploadProject)
        {
            SingingTool.Model.AppConfig.Default.SingingServiceUrl = Environment.GetEnvironmentVariable("SINGING_SERVICE_URL");
            string folder = Environment.GetEnvironmentVariable("SINGING_SERVICE_FEEDBACK_DIR");
            string marker = Guid.NewGuid().ToString("N");
            // This account id is expected in the stored record's UUID, although the dialog's JSON
            // sends null.
            AccountConfig.Default.AccountUUId = "account-1";
            // One note gives the uploaded project something to check.
            AddNotes(new Note(0, 480, 60));
            var windows = new Windows() { UploadProject = uploadProject };
            FeedbackController.FeedbackWinMgr = windows;
            // The dialog's result leaves the project and the id null for the controller to fill
            // in.
            windows.FeedbackJson = JsonConvert.SerializeObject(new { SuggestionContent = marker, UserMail = "a@example.org", ProjectJsonStr = (string)null, UUID = (string)null });
            await FeedbackController.Instance.DoFeedback();

            // The marker picks this run's record among files kept from earlier runs.
            var stored = Directory.GetFiles(folder).Select(f => JObject.Parse(File.ReadAllText(f)))
                .Single(j => (string)j["SuggestionContent"] == marker);
            Assert.Equal("account-1", (string)stored["UUID"]);
            // With the box unchecked, the mail is stored as empty text and the project as null.
            Assert.Equal(uploadProject ? "a@example.org" : "", (string)stored["UserMail"]);
            string project = (string)stored["ProjectJsonStr"];
            Assert.Equal(uploadProject, project != null);
            if (uploadProject)
            {
                var model = JsonConvert.DeserializeObject<AppModel>(project);
                Assert.Single(((SingingTrack)model.TrackList[0]).NoteList);
            }
        }

        /// <summary>
        /// CallerFilePath gives this source file's path, from which the module's source folder is
        /// found.
        /// </summary>
        private static string ThisFile([CallerFilePath] string path = null) => path;

        /// <summary>
        /// The shipped sample opens as GuidanceController opens it, and each skill's highlight
        /// ("bar:beat:pos", beat one-based as GuidanceStepInfo reads it) holds notes near its centre key.
        /// </summary>
        [Fact]
        public void TheSampleOpensAndEachSkillHighlightsItsNotes()
        {
            string src = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(ThisFile()), "../../../../SingingTool.Module/src"));
            var samples = JsonConvert.DeserializeObject<List<SampleInfo>>(File.ReadAllText(Path.Combine(src, "SingingTool/Controller/Guidance/SampleDes.json")));
            SampleInfo sample = Assert.Single(samples);
            Assert.True(App.OpenAppProjectFile(Path.Combine(src, "Resource/Samples", sample.ProjectFileName + ".svip"), out _));
            var notes = App.GetActiveSingingTrack().ReadOnlyNoteList;
            int Pos(string text)
            {
                // Splits "bar:beat:pos"; the file's beat is one-based, so 1 is subtracted, e.g.
                // "3:1:0" becomes bar 3, beat 0, pos 0.
                int[] p = text.Split(':').Select(int.Parse).ToArray();
                return App.GetPosWithBarBeatPos(p[0], p[1] - 1, p[2]);
            }
            foreach (SampleSkill skill in sample.Skills)
            {
                // A note counts when it starts inside the half-open range from highlight start to
                // highlight end.
                var shown = notes.Where(n => n.StartPos >= Pos(skill.HighlightStart) && n.StartPos < Pos(skill.HighlightEnd)).ToList();
                Assert.NotEmpty(shown);
                // Every note shown must lie within 12 keys of the skill's centre key.
                Assert.All(shown, n => Assert.InRange(n.KeyIndex - KeySymbolToIndexUtil.GetKeyIndex(skill.CenterKeySymbol), -12, 12));
            }
            App.NewAppModel("");
        }
}
}
