/*
 * Tests saving and opening project files with ProjectModelFileMgr. Writing records the path on the
 * model and leaves ProjectFileStream open. Reading opens and keeps the file the same way, so a
 * second reader gets null with occupied set until the holder closes its stream. The other tests
 * refuse a file with a newer version string and round-trip a model through Newtonsoft.Json.
 */
using System.IO;
using System.Linq;
using SingingTool.Model;
using Xunit;

namespace SingingTool.Tests.Model
{
    public class ProjectFileTests
    {
        [Fact]
        public void SavedProjectOpensEqualAndStaysHeld()
        {
            using var folder = new SampleProject();
            var path = folder.PathOf("song.svip");
            var model = SampleProject.Build();
            ProjectModelFileMgr.WriteModelFile(model, path);
            Assert.Equal(path, model.ProjectFilePath);
            // Closing the stream that WriteModelFile left open lets the next read open the file.
            model.ProjectFileStream.Close();

            var opened = ProjectModelFileMgr.ReadModelFile(path, out bool higherVersion, out bool occupied);
            Assert.False(higherVersion);
            Assert.False(occupied);
            // Describe turns every saved field into text, so one comparison covers the whole
            // model.
            Assert.Equal(SampleProject.Describe(model), SampleProject.Describe(opened));
            Assert.Equal(path, opened.ProjectFilePath);

            // The first reader still holds the file.
            Assert.Null(ProjectModelFileMgr.ReadModelFile(path, out higherVersion, out occupied));
            Assert.True(occupied);
            Assert.False(higherVersion);

            // Saving again goes through the held file.
            opened.QuantizeValue = 32;
            ProjectModelFileMgr.WriteModelFile(opened, path);
            // Closing the held stream lets the reopen below succeed.
            opened.ProjectFileStream.Close();
            var reopened = ProjectModelFileMgr.ReadModelFile(path, out _, out _);
            Assert.Equal(32, reopened.QuantizeValue);
            reopened.ProjectFileStream.Close();
        }

        [Fact]
        public void FileOfNewerVersionOpensAsHigherVersion()
        {
            using var folder = new SampleProject();
            var path = folder.PathOf("newer.svip");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // BinaryWriter writes the version as a length-prefixed string, followed by 16
                // bytes of body.
                writer.Write("10.0.0");
                writer.Write(new byte[16]);
            }

            Assert.Null(ProjectModelFileMgr.ReadModelFile(path, out bool higherVersion, out bool occupied));
            Assert.True(higherVersion);
            Assert.False(occupied);
            // The refused file is not left held.
            new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [Fact]
        public void ModelRoundTripsThroughJson()
        {
            var model = SampleProject.Build();
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(model);
            // The tracks come back as SingingTrack and InstrumentTrack, so track types survive the
            // JSON.
            var read = Newtonsoft.Json.JsonConvert.DeserializeObject<AppModel>(json);

            // Tempos keep their pos order, and each beat prints as numerator/denominator.
            Assert.Equal(new[] { (0, 12000), (3840, 6000) }, read.TempoList.Select(t => (t.Pos, t.Tempo)));
            Assert.Equal(new[] { "4/4", "3/4" }, read.BeatList.Select(b => b.BeatSize.ToString()));
            var track = Assert.IsType<SingingTrack>(read.TrackList[0]);
            var original = (SingingTrack)model.TrackList[0];
            Assert.Equal(original.NoteList.Select(n => (n.ActualStartPos, n.Lyric, n.HeadTag)), track.NoteList.Select(n => (n.ActualStartPos, n.Lyric, n.HeadTag)));
            // Comparing the base64 text checks every node of the pitch line.
            Assert.Equal(SingingTool.Model.Line.LineParamBase64Converter.ToBase64(original.EditedPitchLine), SingingTool.Model.Line.LineParamBase64Converter.ToBase64(track.EditedPitchLine));
            Assert.Equal("song.wav", Assert.IsType<InstrumentTrack>(read.TrackList[1]).InstrumentFilePath);
        }
    }
}
