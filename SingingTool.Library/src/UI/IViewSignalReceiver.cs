namespace SingingTool.Library.UI
{
    /// <summary>
    /// Receiver of named view signals with a sender and a data payload.
    /// </summary>
    public interface IViewSignalReceiver
    {
        /// <summary>
        /// handle view signal
        /// </summary>
        bool HandleViewSignal(string signalName, object sender, object data);
    }
}
