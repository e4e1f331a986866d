/*
 * Holds the signed-in account's token, token expiry, account id and phone number as named text
 * entries in the inherited settings store, reached through one shared instance. The setters here
 * call Set but never Save, so whoever changes these values must call Save on the instance to
 * persist them.
 */
using SingingTool.Library;

namespace SingingTool.Model
{
    public class AccountConfig : Settings
    {
        private static AccountConfig _instance = null;
        private static readonly object _lockObj = new object();
        public static AccountConfig Default
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        _instance = new AccountConfig();
                    }
                }

                return _instance;
            }
        }

        public string Token
        {
            get { return Get("Token", string.Empty); }
            set { Set("Token", value); }
        }

        public System.DateTime TokenExpireTime
        {
            // The expiry goes through DateTime.ToString and Convert.ToDateTime in the current
            // culture, which keeps no fraction of a second. When nothing is stored, the text form
            // of DateTime.MinValue is parsed instead.
            get { return System.Convert.ToDateTime(Get("TokenExpireTime", System.DateTime.MinValue.ToString())); }
            set { Set("TokenExpireTime", value.ToString()); }
        }

        public string AccountUUId
        {
            get { return Get("AccountUUId", string.Empty); }
            set { Set("AccountUUId", value); }
        }

        public string PhoneNumber
        {
            get { return Get("PhoneNumber", string.Empty); }
            set { Set("PhoneNumber", value); }
        }
    }
}
