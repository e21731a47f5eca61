namespace Telranor.Forms.Info {
    using System.Xml;

    /// <summary>
    /// One save of the form's data: when and by whom.
    /// </summary>
    public class SaveEvent {
        public System.DateTime DateTime { get; set; }
        public string UserName { get; set; }

        public void ReadFromXml(Reader xmlReader, XmlNode node) {
            string defaultUserName = null;
            DateTime = xmlReader.GetAttribute(node, "DateTime", System.DateTime.MinValue);
            UserName = xmlReader.GetAttribute(node, "UserName", defaultUserName);
        }

        public void WriteToXml(Writer xmlWriter, XmlNode node) {
            xmlWriter.SetAttribute(node, "DateTime", DateTime);
            xmlWriter.SetAttribute(node, "UserName", UserName);
        }

        /// <summary>
        /// The data cannot be younger than its earliest save, so that save dates the form.
        /// </summary>
        public void ApplyToControl(FormControl form) {
            if (DateTime < form.GetDateTimeCreated()) {
                form.SetDateTimeCreated(DateTime);
            }
        }
    }
}
