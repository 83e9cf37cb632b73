using System;
using System.IO;
using System.Text;
using System.Xml;
using Pribevio.Compression;

namespace Pribevio.AppSettings
{
    /// <summary>
    /// The root of the settings: its forms and the file they are kept in. The file holds the XML
    /// that CXmlIO writes, plain or, with compress, as StringCompression's text of it.
    /// </summary>
    public class CTree {
        // counts the nodes read by CXmlIO
        public static int point;

        public string xmlFileName = "";
        public bool Dirty;
        public bool compress;
        CForms _forms;

        public CTree() {
            _forms = new CForms(this);
        }

        public CForms Forms {
            get { return _forms; }
        }

        /// <summary>
        /// "*" as the path stands for the program's own folder.
        /// </summary>
        public void Init(string filePath, string fileName) {
            if (filePath == "*")
                filePath = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            xmlFileName = Path.Combine(filePath, fileName);
        }

        /// <summary>
        /// A reader on the file's XML, whether plain or compressed; null when the file holds neither.
        /// </summary>
        public XmlTextReader GetXmlReaderRaw(string fileName) {
            string text;
            try {
                text = File.ReadAllText(fileName);
            } catch (Exception) {
                return null;
            }
            if (!IsXml(text)) {
                string plain;
                if (!StringCompression.DecompressString(text.Trim(), out plain) || !IsXml(plain))
                    return null;
                text = plain;
            }
            return new XmlTextReader(text, XmlNodeType.Document, null);
        }

        static bool IsXml(string text) {
            try {
                XmlTextReader xReader = new XmlTextReader(text, XmlNodeType.Document, null);
                xReader.XmlResolver = null;
                while (xReader.Read()) {
                }
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Merges the forms of the file into Forms; false when the file is missing or unreadable.
        /// </summary>
        public bool Load() {
            XmlTextReader xReader = GetXmlReaderRaw(xmlFileName);
            if (xReader == null)
                return false;
            try {
                CXmlIO x = new CXmlIO() { _forms = _forms, _tree = this };
                return x.ReadFromXmlReader(xReader);
            } finally {
                xReader.Close();
            }
        }

        /// <summary>
        /// Writes every form to the file.
        /// </summary>
        public bool Save() {
            MemoryStream ms = new MemoryStream();
            XmlTextWriter xWriter = new XmlTextWriter(ms, new UTF8Encoding(false));
            CXmlIO x = new CXmlIO() { _forms = _forms, _tree = this };
            if (!x.WriteToXmlWriter(xWriter))
                return false;
            string text = Encoding.UTF8.GetString(ms.ToArray());
            if (compress)
                StringCompression.CompressString(text, out text);
            File.WriteAllText(xmlFileName, text);
            Dirty = false;
            return true;
        }
    }
}
