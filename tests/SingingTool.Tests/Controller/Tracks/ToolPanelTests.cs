/*
 * Checks AppController's quantize, triplet, tool, edit-mode and play-mode switches. Repeating a
 * setting raises no event, and quantize and triplet changes can be undone. The constructor opens a
 * fresh project for each test.
 */
using SingingTool.Controller;
using SingingTool.Model;
using Xunit;

namespace SingingTool.Tests.Controller.Tracks
{
    public class ToolPanelTests
    {
        private static AppController App => AppController.Instance;

        public ToolPanelTests()
        {
            App.NewAppModel("");
        }

        [Fact]
        public void QuantizeAndTripletFromTheMenu()
        {
            int changes = 0, first = App.GetQuantize();
            // A new project takes the default quantize of the settings, which other tests change.
            int quantize = first == 16 ? 8 : 16;
            BaseController.QuantizeChangeEvent += (s, e) => changes++;

            App.SetQuantize(quantize);
            App.SetQuantize(quantize);
            // The step is 1920 pos per whole note divided by the quantize, so 16 gives 120.
            Assert.Equal((quantize, 1920 / quantize), (App.GetQuantize(), App.QuantizeLengthInPos));
            App.ExchangeIsTriplet();
            Assert.True(App.IsTriplet());
            // Triplet takes two thirds of the step: 1280 / 16 = 80.
            Assert.Equal(1280 / quantize, App.QuantizeLengthInPos);
            // The repeated SetQuantize raised nothing.
            Assert.Equal(2, changes);
            App.Undo();
            App.Undo();
            Assert.Equal((first, false), (App.GetQuantize(), App.IsTriplet()));
        }

        [Fact]
        public void ToolEditModeAndPlayModeRaiseOnlyOnARealChange()
        {
            App.ReturnToDefaultAppState();
            // Set to Singing first, so the switch to Piano below is a real change.
            App.SetPlayMode(PlayMode.Singing);
            int tools = 0, modes = 0, plays = 0;
            AppController.ChangeToolTypeEvent += (s, e) => tools++;
            AppController.ChangeEditModeEvent += (s, e) => modes++;
            AppController.ChangePlayModeEvent += (s, e) => plays++;

            App.SetToolType(ToolType.Arrow);
            App.SetToolType(ToolType.Arrow);
            App.SetEditMode(EditMode.EditParam);
            App.SetEditMode(EditMode.EditParam);
            App.SetPlayMode(PlayMode.Piano);
            App.SetPlayMode(PlayMode.Piano);

            var status = App.AppStatus;
            Assert.Equal((ToolType.Arrow, EditMode.EditParam, PlayMode.Piano), (status.ToolType, status.EditMode, status.PlayMode));
            Assert.Equal((1, 1, 1), (tools, modes, plays));
        }
    }
}
