namespace Telranor.Forms.Format {
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// Keeps the last value of each numbered sequence in an XML file, one Sequence element per
    /// template guid and sequence name.
    /// </summary>
    public class XmlRepository {
        private readonly string _path;

        public XmlRepository(string path) {
            _path = path;
        }

        // The last value handed out, 0 while the sequence has none.
        public int GetValue(string templateGuid, string name) {
            XElement sequence = Find(Load(), templateGuid, name);
            return sequence == null ? 0 : (int)sequence.Attribute("Value");
        }

        public void SetValue(string templateGuid, string name, int value) {
            XDocument document = Load();
            XElement sequence = Find(document, templateGuid, name);
            if (sequence == null) {
                sequence = new XElement("Sequence", new XAttribute("Template", templateGuid), new XAttribute("Name", name));
                document.Root.Add(sequence);
            }
            sequence.SetAttributeValue("Value", value);
            document.Save(_path);
        }

        private XDocument Load() {
            return File.Exists(_path) ? XDocument.Load(_path) : new XDocument(new XElement("Sequences"));
        }

        private static XElement Find(XDocument document, string templateGuid, string name) {
            return document.Root.Elements("Sequence").FirstOrDefault(s =>
                (string)s.Attribute("Template") == templateGuid && (string)s.Attribute("Name") == name);
        }
    }
}
