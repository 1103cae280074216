/*
 * Keeps settings in memory as a dictionary of strings. Read loads them from a file and remembers
 * its path, Get and Put look up and change values, and Write saves the whole set back to that
 * path. Read must come before Write, because Write uses the path that Read stored. Values are kept
 * as text, so a bool is stored in its ToString form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GalvoZa.WellChildModule.Utilities
{
    /// <summary>
    /// The user's settings, kept as key and value pairs in a plain XML file.
    /// </summary>
    public class LocalConfiguration
    {
        private string _path;
        private Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// A missing file gives an empty configuration that Write creates.
        /// </summary>
        public void Read(string aPath)
        {
            _path = aPath;
            // Clearing first makes a second Read replace the earlier settings rather than merge
            // with them.
            _values.Clear();
            if (!File.Exists(aPath))
                return;
            XmlDocument document = new XmlDocument();
            document.Load(aPath);
            foreach (XmlElement setting in document.DocumentElement.SelectNodes("setting"))
                _values[setting.GetAttribute("key")] = setting.GetAttribute("value");
        }

        public void Write()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("configuration");
            document.AppendChild(root);
            foreach (KeyValuePair<string, string> pair in _values)
            {
                XmlElement setting = document.CreateElement("setting");
                setting.SetAttribute("key", pair.Key);
                setting.SetAttribute("value", pair.Value);
                root.AppendChild(setting);
            }
            // The file is rebuilt whole from the dictionary, so a Put is kept on disk only after
            // Write is called.
            document.Save(_path);
        }

        public string Get(string aKey, string aDefault)
        {
            string value;
            return _values.TryGetValue(aKey, out value) ? value : aDefault;
        }

        public void Put(string aKey, string aValue)
        {
            _values[aKey] = aValue;
        }

        public void Put(string aKey, bool aValue)
        {
            Put(aKey, aValue.ToString());
        }
    }
}
