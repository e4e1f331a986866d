/*
 * Loads a table from phone name to numeric id for a language, read from an XML resource embedded
 * in the running assembly. The public overload lowercases the language tag, finds the matching
 * resource name, opens that manifest resource stream and passes it to the private overload. The
 * private overload reads each "phone" child of the root element. A language with no entry yields
 * null, not an empty table.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Speech.Synthesis.Singing
{
    internal static class PhoneSetManager
    {
        private static readonly Dictionary<string, string> PhoneSetResources = new Dictionary<string, string>
        {
            { "zh-cn", "Speech.Synthesis.Singing.Resources.PhoneSets.zhCN.phoneset.xml" },
            { "en-us", "Speech.Synthesis.Singing.Resources.PhoneSets.enUS.phoneset.xml" },
            { "ja-jp", "Speech.Synthesis.Singing.Resources.PhoneSets.jaJP.phoneset.xml" },
        };

        internal static Dictionary<string, short> GetPhoneSet(string language)
        {
            // The lookup ignores case through ToLower, so "ZH-CN" and "zh-cn" find the same
            // resource.
            if (PhoneSetResources.ContainsKey(language.ToLower()))
            {
                return GetPhoneSet(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(PhoneSetResources[language.ToLower()]));
            }

            return null;
        }

        private static Dictionary<string, short> GetPhoneSet(Stream fs)
        {
            Dictionary<string, short> dict = new Dictionary<string, short>();
            XmlDocument doc = new XmlDocument();
            doc.Load(fs);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.Name == "phone")
                {
                    var elem = System.Xml.Linq.XElement.Parse(node.OuterXml);
                    if (elem != null)
                    {
                        string phone = null;
                        short val = 0;
                        // Attributes are read by position: "name" counts only when it is the first
                        // attribute, and "id" only when it is the second.
                        if (elem.FirstAttribute.Name.LocalName == "name")
                        {
                            phone = elem.FirstAttribute.Value;
                        }

                        if (elem.FirstAttribute.NextAttribute.Name.LocalName == "id")
                        {
                            val = short.Parse(elem.FirstAttribute.NextAttribute.Value);
                        }

                        // An entry is skipped if its name is missing or its id is 0 or absent, so
                        // 0 never appears as an id in the table.
                        if (phone != null && val != 0)
                        {
                            // "-sil-" in any letter case is stored as "sil", the same key the
                            // encoder uses when it maps "sp" to silence.
                            if (string.Compare(phone, "-sil-", true) == 0)
                            {
                                phone = "sil";
                            }
                            // Dictionary.Add throws if the same phone name appears twice.
                            dict.Add(phone, val);
                        }
                    }
                }
            }

            return dict;
        }
    }
}
