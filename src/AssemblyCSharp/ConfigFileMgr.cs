/*
 * Loads the launcher tip XML from Resources and returns the tips for the system language as
 * element-name to inner-text pairs; if the XML has no node for that language, the dictionary comes
 * back empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

namespace AssemblyCSharp
{
    public class ConfigFileMgr : Singleton<ConfigFileMgr>
    {

        public ConfigFileMgr()
        {

        }

        public Dictionary<string, string> ParseLauncherTipXML()
        {

            Dictionary<string, string> ret = new Dictionary<string, string>();

            TextAsset textAsset = Resources.Load<TextAsset>("Config/LauncherXML");

            XmlDocument doc = new XmlDocument();
            // With no resolver set, external DTDs and entities are not fetched while the text is
            // parsed.
            doc.XmlResolver = null;
            doc.LoadXml(textAsset.text);
            XmlNode node = doc.SelectSingleNode("language/" + CSharpUtils.GetSysLanguage());

            if (node != null)
            {
                XmlNodeList nodeList = node.SelectNodes("*");
                foreach (XmlElement el in nodeList)
                {
                    ret.Add(el.Name, el.InnerText);
                }
            }
            return ret;
        }
    }
}
