/*
 * Builds a phone-name-to-byte-id table from an embedded XML resource chosen by a case-insensitive
 * key; "fastspeech" is the only key registered. The public overload maps the key to a resource
 * stream, and the private one parses that stream's root-level "phone" elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace VeltaFen.Core.Music
{
    public static class PhoneSetManager
    {
        private static readonly Dictionary<string, string> PhoneSetResources =
  new Dictionary<string, string> {{"fastspeech", "VeltaFen.Core.Music.Res.PhoneSets.fastspeech.phoneset.xml" } };

        public static Dictionary<string, byte> GetPhoneSet(string key)
        {
            // The key is lowercased before lookup, and an unknown key returns null. A null key
            // throws on ToLower.
            if (!PhoneSetResources.ContainsKey(key.ToLower()))
                return null;
            return GetPhoneSet(Assembly.GetExecutingAssembly().GetManifestResourceStream(PhoneSetResources[key.ToLower()]));
        }

        private static Dictionary<string,byte> GetPhoneSet(Stream fs)
        {
            Dictionary<string, byte> phoneDatas = new Dictionary<string, byte>();

            XmlDocument xml= new XmlDocument();
            // With no resolver, external references in the XML are not fetched while loading.
            xml.XmlResolver = null;
            xml.Load(fs);
            foreach(XmlNode node in xml.DocumentElement.ChildNodes)
            {
                if(node.Name == "phone")
                {
                    XElement element = XElement.Parse(node.OuterXml);
                    if (element != null)
                    {
                        string phone = null;
                        byte phoneId = 0;
                        // Attributes are read by position: name must come first and id second,
                        // otherwise the element is skipped. An element with fewer than two
                        // attributes throws here.
                        if (element.FirstAttribute.Name.LocalName == "name")
                        {
                            phone = element.FirstAttribute.Value;
                        }
                        if(element.FirstAttribute.NextAttribute.Name.LocalName == "id")
                        {
                            // An id outside 0–255 or a non-numeric id throws.
                            phoneId = byte.Parse(element.FirstAttribute.NextAttribute.Value);
                        }
                        // Id 0 counts as absent, so a phone whose id is 0 is left out of the
                        // table.
                        if(phone!=null & phoneId!=0)
                        {
                            // The phone "-sil-", in any case, is stored as "sil", the spelling the
                            // rest of the pipeline tests for.
                            if (string.Compare(phone, "-sil-", true) == 0)
                            {
                                phone = "sil";
                            }
                            // A phone name that appears twice makes Add throw.
                            phoneDatas.Add(phone, phoneId);
                        }

                    }
                }
            }

            return phoneDatas;
        }
    }
}
