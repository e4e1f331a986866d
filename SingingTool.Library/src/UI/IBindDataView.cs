using System.Windows;

namespace SingingTool.Library.UI
{
    /// <summary>
    /// This is used in reuse view 
    /// </summary>
    public interface IBindDataView
    {
        /// <summary>
        /// Reused views are rebound to different data instead of being rebuilt.
        /// </summary>
        IUniqueHashDataProvider BindingData
        {
            get;
            set;
        }

        /// <summary>
        /// MD5 of the bound data, in the form returned by BuildUniqueMD5Data.
        /// </summary>
        MD5Data DataUniqueHashValue
        {
            get;
            set;
        }

        /// <summary>
        /// this will be called in BindingData's getter/setter
        /// </summary>
        void OnBindingData();

        /// <summary>
        /// this will be called before BindingData's getter/setter
        /// </summary>
        void OnUnbindingData();
    }
}
