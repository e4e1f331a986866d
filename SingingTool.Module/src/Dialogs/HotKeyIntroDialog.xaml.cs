/*
 * Holds the three strings of one hot-key help row. The static factory builds a row from a type, a
 * function and a key text, copying each argument into its property.
 */
using System;

namespace SingingTool.Module.Dialogs
{
    class HotKeyIntroViewModel
    {
        public String Type { get; set; }
        public String Function { get; set; } 
        public String HotKey { get; set; }

        static public HotKeyIntroViewModel BuildHotKeyIntroViewModel(string type,string function,string hotkey)
        {
            HotKeyIntroViewModel viewData = new HotKeyIntroViewModel();
            viewData.Type = type;
            viewData.Function = function;
            viewData.HotKey = hotkey;
            return viewData;
        }
    }
}
