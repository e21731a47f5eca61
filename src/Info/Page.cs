namespace Telranor.Forms.Info {
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// A page's size and the controls on it, with tops relative to the page.
    /// </summary>
    public class Page {
        public const string PAGE_ELEMENT_NAME = "Page";

        public double Width { get; set; }
        public double Height { get; set; }
        public List<Control> Controls { get; set; }

        public void ReadFromControl(PageControl page) {
            Width = page.Width;
            Height = page.Height;
        }

        /// <summary>
        /// Each child element is a control named by its type's element name; unknown elements are
        /// skipped.
        /// </summary>
        public void ReadFromXml(Reader xmlReader, XmlNode node) {
            Width = xmlReader.GetAttribute(node, "Width", 0.0);
            Height = xmlReader.GetAttribute(node, "Height", 0.0);
            Controls = new List<Control>();

            foreach (XmlNode controlNode in node.ChildNodes) {
                Control control = Control.CreateFromXmlElementName(controlNode.Name);
                if (control != null) {
                    control.ReadFromXml(xmlReader, controlNode);
                    Controls.Add(control);
                }
            }
        }

        public void WriteToXml(Writer xmlWriter, XmlNode node) {
            xmlWriter.SetAttribute(node, "Width", Width);
            xmlWriter.SetAttribute(node, "Height", Height);

            foreach (Control control in Controls) {
                control.WriteToXml(xmlWriter, xmlWriter.AddChildNode(control.XmlElementName, node));
            }
        }
    }
}
