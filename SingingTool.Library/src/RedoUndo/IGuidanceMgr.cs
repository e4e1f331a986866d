namespace SingingTool.Library.RedoUndo
{
    /// <summary>
    /// The guidance that HistoryMgr consults while guiding: the action the current step expects,
    /// and the move to the next step once the user has made it.
    /// </summary>
    public interface IGuidanceMgr
    {
        ToolAction GetCurrentStepAction();

        void GotoNextStep();
    }
}
