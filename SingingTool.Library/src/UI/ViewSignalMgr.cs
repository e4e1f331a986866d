using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace SingingTool.Library.UI
{
    /// <summary>
    /// Hands a named signal from a view up its ancestors to the first IViewSignalReceiver that
    /// takes it.
    /// </summary>
    public static class ViewSignalMgr
    {
        /// <summary>
        /// The walk starts at the sender's parent, so a receiver never gets its own signals; each
        /// receiver is given the original sender.
        /// </summary>
        public static void SendSignal(DependencyObject sender, string signalName, object data = null)
        {
            for (DependencyObject node = GetParent(sender); node != null; node = GetParent(node))
            {
                if (node is IViewSignalReceiver receiver && receiver.HandleViewSignal(signalName, sender, data))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The visual parent, or the logical one where there is none (a popup or a window's
        /// content root).
        /// </summary>
        private static DependencyObject GetParent(DependencyObject node)
        {
            DependencyObject parent = node is Visual || node is Visual3D ? VisualTreeHelper.GetParent(node) : null;
            return parent ?? LogicalTreeHelper.GetParent(node);
        }
    }
}
