/*
 * A floating tag uses this to find the nearest tag to the left of a fractional position, with that
 * tag's text, and the nearest tag to the right.
 */
using SingingTool.Controller;
using SingingTool.Controller.RedoUndo;
using SingingTool.Model;
using SingingTool.Model.SingingGeneralConcept;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SingingTool.Module.TempoAndBeat
{
    public interface IFloatingTagInfoProvider
    {
        void GetNearestLeftTagPosAndText(double fromPos, out int pos, out String text);
        int GetNearestRightTagPos(double fromPos);
    }
}
