// Stand-in for CefSharp.WinForms' ChromiumWebBrowser, CefSettings, IBrowser and
// AddressChangedEventArgs (CefSharp, not served). The control loads nothing and stays blank, so it
// never reports a new address.
using System;
using System.Windows.Forms;

namespace CefSharp.WinForms
{
    public class CefSettings : CefSettingsBase
    {
    }

    public class ChromiumWebBrowser : Control
    {
#pragma warning disable CS0067 // Raised by a real browser only.
        public event EventHandler<AddressChangedEventArgs> AddressChanged;
#pragma warning restore CS0067

        public void Load(string url)
        {
        }

        public IBrowser GetBrowser()
        {
            return new Browser();
        }

        private class Browser : IBrowser
        {
            public void CloseBrowser(bool forceClose)
            {
            }
        }
    }
}

namespace CefSharp
{
    public interface IBrowser
    {
        void CloseBrowser(bool forceClose);
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(string address)
        {
            Address = address;
        }

        public string Address { get; }
    }
}
