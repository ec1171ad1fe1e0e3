using System;
using System.Xml;

namespace CECommon.Settings
{
    public static class SettingsLoader
    {
        /// <summary>
        /// The text of the parent's child element; a missing element (or parent) gives null when
        /// optional and throws otherwise.
        /// </summary>
        public static string LoadString(XmlNode parent, string name, bool optional)
        {
            XmlNode node = parent?.SelectSingleNode(name);
            if (node == null && !optional) throw new Exception("Setting '" + name + "' is missing");

            return node?.InnerText;
        }

        public static int LoadInteger(XmlNode parent, string name, bool optional)
        {
            string value = LoadString(parent, name, optional);

            return value == null ? 0 : int.Parse(value);
        }

        public static Guid LoadGuid(XmlNode parent, string name, bool optional)
        {
            string value = LoadString(parent, name, optional);

            return value == null ? Guid.Empty : Guid.Parse(value);
        }
    }
}
