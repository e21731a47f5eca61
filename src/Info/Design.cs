/*
 * Carries a whole form design between a FormControl, an XML file and memory. Load reads the file
 * and requires a root element named Form; its attributes give the form's values and each of its
 * Page children becomes a Page. Save builds a fresh document the same way in reverse.
 * ReadFromControl and ApplyToControl move the same values to and from a live form, and applying
 * ends by resetting the form's undo history.
 */
namespace Telranor.Forms.Info {
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// A whole form design in one XML file: the form's attributes on its root element and one
    /// child element for each page.
    /// </summary>
    public class Design {
        public const string FORM_ELEMENT_NAME = "Form";

        public string FormName { get; set; }
        public System.Guid TemplateGuid { get; set; }
        public int TemplateRevision { get; set; }
        public string Author { get; set; }
        public System.DateTime DateTimeCreated { get; set; }
        public List<Page> Pages { get; set; }

        /// <summary>
        /// Takes the values as the form returns them, pages included, so a following Save writes
        /// what the form currently holds.
        /// </summary>
        public void ReadFromControl(FormControl form) {
            FormName = form.GetFormName();
            TemplateGuid = form.GetTemplateGuid();
            TemplateRevision = form.GetTemplateRevision();
            Author = form.GetAuthor();
            DateTimeCreated = form.GetDateTimeCreated();
            Pages = form.GetPages();
        }

        /// <summary>
        /// Replaces the form's pages and attributes; the undo history starts anew with them.
        /// </summary>
        public void ApplyToControl(FormControl form) {
            // Pages are set before the attributes. The undo reset runs only after every setter, so
            // the new history begins from the fully applied design.
            form.SetPages(Pages);
            form.SetFormName(FormName);
            form.SetTemplateGuid(TemplateGuid);
            form.SetTemplateRevision(TemplateRevision);
            form.SetAuthor(Author);
            form.SetDateTimeCreated(DateTimeCreated);
            form._undoManager.Reset();
        }

        public void ReadFromXml(Reader xmlReader, XmlNode node) {
            // A missing attribute falls back to a default. Name becomes Defaults.FORM_NAME,
            // TemplateGuid becomes Guid.Empty, TemplateRevision becomes Defaults.TEMPLATE_REVISION
            // and Author becomes an empty string. DateTimeCreated becomes the time of reading, so
            // a file without that attribute shows a different date on each load.
            FormName = xmlReader.GetAttribute(node, "Name", Defaults.FORM_NAME);
            TemplateGuid = xmlReader.GetAttribute(node, "TemplateGuid", System.Guid.Empty);
            TemplateRevision = xmlReader.GetAttribute(node, "TemplateRevision", Defaults.TEMPLATE_REVISION);
            Author = xmlReader.GetAttribute(node, "Author", "");
            DateTimeCreated = xmlReader.GetAttribute(node, "DateTimeCreated", System.DateTime.Now);
            Pages = new List<Page>();

            // Only child elements named Page are read, in document order, and any other child
            // element is skipped.
            foreach (XmlNode pageNode in node.SelectNodes(Page.PAGE_ELEMENT_NAME)) {
                var page = new Page();
                page.ReadFromXml(xmlReader, pageNode);
                Pages.Add(page);
            }
        }

        public void WriteToXml(Writer xmlWriter, XmlNode node) {
            xmlWriter.SetAttribute(node, "Name", FormName);
            xmlWriter.SetAttribute(node, "TemplateGuid", TemplateGuid);
            xmlWriter.SetAttribute(node, "TemplateRevision", TemplateRevision);
            xmlWriter.SetAttribute(node, "Author", Author);
            xmlWriter.SetAttribute(node, "DateTimeCreated", DateTimeCreated);

            foreach (Page page in Pages) {
                // Each page gets a new Page child under the form element, in list order, which
                // matches what ReadFromXml selects.
                page.WriteToXml(xmlWriter, xmlWriter.AddChildNode(Page.PAGE_ELEMENT_NAME, node));
            }
        }

        public void Save(string path) {
            var document = new XmlDocument();
            var writer = new Writer(document);
            // The Form element is added directly to the document, so it becomes the root element
            // that Load looks for.
            WriteToXml(writer, writer.AddChildNode(FORM_ELEMENT_NAME, document));
            document.Save(path);
        }

        /// <summary>
        /// Throws when the file cannot be read or holds no form design.
        /// </summary>
        public static Design Load(string path) {
            var document = new XmlDocument();
            document.Load(path);
            // Because the selection starts from the document, it matches only a root element named
            // Form.
            XmlNode formNode = document.SelectSingleNode(FORM_ELEMENT_NAME);
            if (formNode == null) {
                throw new InvalidDataException(path + " holds no form design.");
            }

            var design = new Design();
            design.ReadFromXml(new Reader(), formNode);
            return design;
        }
    }
}
