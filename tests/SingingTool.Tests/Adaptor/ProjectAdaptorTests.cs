/*
 * Saves a sample project and runs it through ProjectAdaptor into protobuf bytes, then checks the
 * tempos, beats, tracks, notes and pitch line that come out. It also checks two fallbacks for
 * finding audio that has moved, and that a project whose file is still held is refused. A round
 * trip through a .pb file and the pitch-to-Hz conversion are checked as well.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SingingTool.Adaptor;
using SingingTool.Model;
using Xunit;
using Proto = SingingTool.Model.Proto;

namespace SingingTool.Tests.Adaptor
{
    public class ProjectAdaptorTests
    {
        [Fact]
        public async Task SavedProjectIsHandedOnAsProtobuf()
        {
            using var folder = new SampleProject();
            var path = folder.PathOf("song.svip");
            // Only the file's location matters to the lookup, so four bytes of content are enough.
            File.WriteAllBytes(folder.PathOf("song.wav"), new byte[4]);
            // The saved path points to a folder that does not exist, so the adaptor has to fall
            // back to the project's own folder.
            var model = SampleProject.Build(instrumentFilePath: "/moved/away/song.wav");
            ProjectModelFileMgr.WriteModelFile(model, path);
            // Writing leaves the model holding its project file open. If it is not closed, the
            // adaptor reports the file as occupied and returns null, as the next test shows.
            model.ProjectFileStream.Close();

            bool higherVersion = false, occupied = false;
            // The ref flags report a higher-version file or an occupied one; in the occupied case
            // the returned bytes are null.
            var bytes = ProjectAdaptor.ProtoModelFromAppModel(path, ref higherVersion, ref occupied);

            var proto = Proto.SingAppModel.Parser.ParseFrom(bytes);
            Assert.Equal(new[] { (0, 12000), (3840, 6000) }, proto.TempoList.Select(t => (t.Pos, t.Tempo)));
            // The 3/4 beat at bar 2 starts after two 4/4 bars.
            Assert.Equal(new[] { (0, 4, 4, 0), (2, 3, 4, 3840) }, proto.BeatList.Select(b => (b.BarIndex, b.BeatSize.Numerator, b.BeatSize.Denominator, b.Pos)));
            Assert.Equal(model.QuantizeLengthInPos, proto.QuantizeLengthInPos);

            // Tracks are packed as protobuf Any values, singing first and instrument second here,
            // and Unpack fails if the packed type differs.
            var singing = proto.TrackList[0].Unpack<Proto.SingingTrack>();
            Assert.Equal("singer-1", singing.AiSingerId);
            Assert.Equal(new[] { "啊", "你", "好" }, singing.NoteList.Select(n => n.Lyric));
            Assert.Equal(new[] { Proto.NoteHeadTag.SilTag, Proto.NoteHeadTag.SpTag, Proto.NoteHeadTag.NoTag }, singing.NoteList.Select(n => n.HeadTag));
            Assert.Equal(2f, singing.NoteList[1].NotePhoneInfo.MidPartOverTailPartRatio);
            Assert.Equal(new[] { (0, 300f), (1000, 600f) }, singing.NoteList[2].Vibrato.AmpLine.Select(p => (p.Pos, p.Value)));
            // The pitch line goes out in Hz, without its two bound nodes.
            var modelPitch = ((SingingTrack)model.TrackList[0]).EditedPitchLine;
            var expected = new System.Collections.Generic.List<(int, float)>();
            // Skips the Begin and End bound nodes, which the proto leaves out, and converts each
            // inner value to Hz with GetF0.
            for (var node = modelPitch.Begin.Next; node != modelPitch.End.Previous; node = node.Next)
            {
                expected.Add((node.Value.Pos, ProjectAdaptor.GetF0(node.Value.Value)));
            }
            Assert.Equal(expected, singing.EditedPitchLine.Select(p => (p.Pos, p.Value)));
            // Stops the comparison above from passing on two empty lists: the node at 2100 holding
            // 6100 must be present.
            Assert.Contains((2100, ProjectAdaptor.GetF0(6100)), expected);

            // The audio that is not where it was saved is found beside the project.
            var instrument = proto.TrackList[1].Unpack<Proto.InstrumentTrack>();
            Assert.Equal(folder.PathOf("song.wav"), instrument.InstrumentFilePath);
            Assert.Equal(960, instrument.OffsetInPos);

            var pbFile = folder.PathOf("song.pb");
            // Writing the bytes to a .pb file and parsing them back must give a message equal
            // field by field.
            await ProjectAdaptor.GeneratePbModelFile(bytes, pbFile);
            Assert.Equal(proto, await ProjectAdaptor.ParsePbModelFrom(pbFile));
        }

        [Fact]
        public void AudioIsLookedUpInDataFolderAndHeldProjectIsRefused()
        {
            using var folder = new SampleProject();
            var path = folder.PathOf("song.svip");
            // The audio is in songData, a folder named after song.svip, instead of directly beside
            // the project.
            Directory.CreateDirectory(folder.PathOf("songData"));
            File.WriteAllBytes(folder.PathOf("songData/backing.wav"), new byte[4]);
            var model = SampleProject.Build(instrumentFilePath: "/moved/away/backing.wav");
            ProjectModelFileMgr.WriteModelFile(model, path);

            // Still held by the model that saved it.
            bool higherVersion = false, occupied = false;
            // The save left the file open, so the adaptor returns null and sets occupied rather
            // than throwing.
            Assert.Null(ProjectAdaptor.ProtoModelFromAppModel(path, ref higherVersion, ref occupied));
            Assert.True(occupied);

            model.ProjectFileStream.Close();
            // Cleared by hand so that the last assert shows the second call left it false.
            occupied = false;
            var proto = Proto.SingAppModel.Parser.ParseFrom(ProjectAdaptor.ProtoModelFromAppModel(path, ref higherVersion, ref occupied));
            Assert.Equal(folder.PathOf("songData/backing.wav"), proto.TrackList[1].Unpack<Proto.InstrumentTrack>().InstrumentFilePath);
            Assert.False(occupied || higherVersion);
        }

        [Fact]
        public void PitchConvertsToHz()
        {
            // 8050 is 1200 above 6850 and gives twice the frequency, so 1200 units make an octave
            // and 100 make a key. The final 3 is the tolerance in decimal places, and -100, the
            // unset pitch, gives 0 Hz.
            Assert.Equal(220f, ProjectAdaptor.GetF0(6850), 3);
            Assert.Equal(440f, ProjectAdaptor.GetF0(8050), 3);
            Assert.Equal(0f, ProjectAdaptor.GetF0(-100));
        }
    }
}
