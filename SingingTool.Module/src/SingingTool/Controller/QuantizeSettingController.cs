/*
 * Builds the WPF menus for choosing note quantization and toggling triplets, either as a submenu
 * item or as a context menu. Both builders add the same items through InsertMenuItems and bind the
 * class's two routed commands to handlers that call AppController. Check marks reflect the
 * settings at build time, and CanExecute disables both commands during playback.
 */
using SingingTool.Model;
using System.Windows.Controls;
using System.Windows.Input;

namespace SingingTool.Controller
{
    class QuantizeSettingController
    {
        /// <summary>
        /// Parallel to QuantizeValueList: entry i is the label for value i. The loop counts over
        /// this array, so both arrays must keep the same length.
        /// </summary>
        public readonly string[] QuantizeTextList = new string[] { "4分音符", "8分音符", "16分音符", "32分音符", "64分音符", "128分音符" };
        public readonly int[] QuantizeValueList = new int[] { 4, 8, 16, 32, 64, 128 };

        public static readonly QuantizeSettingController Instance = new QuantizeSettingController();

        /// <summary>
        /// Shared by every menu this class builds. Each menu adds its own CommandBindings, so a
        /// click resolves to the handlers within that menu.
        /// </summary>
        RoutedCommand setQuantizeCmd = new RoutedCommand();
        RoutedCommand setIsTripletCmd = new RoutedCommand();
     
        private QuantizeSettingController() { }

        public MenuItem BuildPopupMenuItem()
        {
            // Returns null while playing, so callers must handle a missing submenu.
            // BuildContextMenu has no such check.
            if (AppController.Instance.IsPlaying())
            {
                return null;
            }
    
            MenuItem popupMenu = new MenuItem() { Header = "音符粒度" };
            InsertMenuItems(popupMenu.Items);

            popupMenu.CommandBindings.Add(new CommandBinding(
                setQuantizeCmd,
                setQuantizeCmd_Executed,
                setQuantizeCmd_CanExecute));
            popupMenu.CommandBindings.Add(new CommandBinding(
                setIsTripletCmd,
                setIsTripletCmd_Executed,
                setIsTripletCmd_CanExecute));

            return popupMenu;
        }

        public ContextMenu BuildContextMenu()
        {
            ContextMenu popupMenu = new ContextMenu();
            InsertMenuItems(popupMenu.Items);

            popupMenu.CommandBindings.Add(new CommandBinding(
                setQuantizeCmd,
                setQuantizeCmd_Executed,
                setQuantizeCmd_CanExecute));
            popupMenu.CommandBindings.Add(new CommandBinding(
                setIsTripletCmd,
                setIsTripletCmd_Executed,
                setIsTripletCmd_CanExecute));

            return popupMenu;
        }

        private void InsertMenuItems(ItemCollection itemCollection)
        {
            for(int i = 0; i < QuantizeTextList.Length; i++) //add quantize item
            {
                itemCollection.Add(new MenuItem()
                {
                    Header = QuantizeTextList[i],
                    Tag = QuantizeValueList[i],
                    IsChecked = QuantizeValueList[i] == AppController.Instance.GetQuantize(),
                    Command = setQuantizeCmd
                });
            }
            itemCollection.Add(new Separator()
            {
                Style = System.Windows.Application.Current.FindResource("ToolMenuSeparatorStyle") as System.Windows.Style
            });

            itemCollection.Add(new MenuItem()
            {
                Header = "三连音",
                IsChecked = AppController.Instance.IsTriplet(),
                Command = setIsTripletCmd,
                Style = System.Windows.Application.Current.FindResource("SubmenuItemDotCheckStyle") as System.Windows.Style
            });
        }

        private void setQuantizeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != PlaybackStatus.Playing;
        }

        private void setQuantizeCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // OriginalSource is the clicked item, and its Tag holds the boxed int from
            // QuantizeValueList, so the cast unboxes it directly.
            int quantize = (int)((e.OriginalSource as MenuItem).Tag);
            AppController.Instance.SetQuantize(quantize);
        }

        private void setIsTripletCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = AppController.Instance.AppStatus.PlaybackStatus != PlaybackStatus.Playing;
        }

        private void setIsTripletCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Flips the current triplet setting rather than setting it from the item's check
            // state.
            AppController.Instance.ExchangeIsTriplet();
        }
    }
}
