namespace SingingTool.Library.RedoUndo
{
    /// <summary>
    /// One undoable change of the model: Do makes it, Undo takes it back and Redo makes it again.
    /// </summary>
    public abstract class ToolAction
    {
        public abstract void Do();

        public abstract void Undo();

        public virtual void Redo()
        {
            Do();
        }

        /// <summary>
        /// Whether other makes the same change as this one; guidance compares the user's action
        /// with the one its current step expects.
        /// </summary>
        public virtual bool IsSameAs(ToolAction other)
        {
            return false;
        }
    }
}
