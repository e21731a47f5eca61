namespace Telranor.Forms.Info {
    using System;
    using System.Windows.Media;
    using System.Xml;

    /// <summary>
    /// Adds elements and typed attributes to one document, in the formats Reader parses.
    /// </summary>
    public class Writer {
        private readonly XmlDocument _document;

        public Writer(XmlDocument document) {
            _document = document;
        }

        public XmlNode AddChildNode(string name, XmlNode parent) {
            XmlNode node = _document.CreateElement(name);
            parent.AppendChild(node);
            return node;
        }

        /// <summary>
        /// A null value writes no attribute, so it reads back as the reader's default.
        /// </summary>
        public void SetAttribute(XmlNode node, string name, string value) {
            if (value != null) {
                XmlAttribute attribute = _document.CreateAttribute(name);
                attribute.Value = value;
                node.Attributes.Append(attribute);
            }
        }

        public void SetAttribute(XmlNode node, string name, int value) {
            SetAttribute(node, name, value.ToString());
        }

        public void SetAttribute(XmlNode node, string name, double value) {
            SetAttribute(node, name, value.ToString());
        }

        public void SetAttribute(XmlNode node, string name, bool value) {
            SetAttribute(node, name, value.ToString());
        }

        public void SetAttribute(XmlNode node, string name, Guid value) {
            SetAttribute(node, name, Conversion.GuidToString(value));
        }

        public void SetAttribute(XmlNode node, string name, DateTime value) {
            SetAttribute(node, name, Conversion.LocalDateTimeToUtcString(value));
        }

        public void SetAttribute(XmlNode node, string name, Color value) {
            SetAttribute(node, name, Conversion.ColorToHexCode(value));
        }

        /// <summary>
        /// Enums are written by name, as the Conversion parsers read them.
        /// </summary>
        public void SetAttribute(XmlNode node, string name, Enum value) {
            SetAttribute(node, name, value.ToString());
        }
    }
}
