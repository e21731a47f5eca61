/*
 * Carries the saved state of a filled-in form: its own Guid, the Guid and revision of the template
 * it came from, a key-value string and a list of save events. The values move from an XML node or
 * a FormControl into this object, and then back out to XML or onto a form. The XML paths store the
 * Reader or Writer in a field first, because every private XML helper works through it.
 * ApplyToControl pushes only part of the state back to the form.
 */
namespace Telranor.Forms.Info {
    using System.Collections.Generic;
    using System.Xml;

    public class Data {
        /// <summary>
        /// Set by ReadFromXml and used by every private Get helper that takes an XmlNode. It stays
        /// null until ReadFromXml has been called.
        /// </summary>
        private Reader _xmlReader;
        private Writer _xmlWriter;

        /// <summary>
        /// No method in this class reads or writes Id, so it keeps whatever the caller assigns.
        /// </summary>
        public int Id { get; set; }
        public System.Guid Guid { get; set; }
        public System.Guid TemplateGuid { get; set; }
        public int TemplateRevision { get; set; }
        public string KeyValueString { get; set; }
        public List<SaveEvent> SaveEvents { get; set; }

        public void ReadFromXml(Reader xmlReader, XmlNode node) {
            _xmlReader = xmlReader;

            Guid = GetGuid(node);
            TemplateGuid = GetTemplateGuid(node);
            TemplateRevision = GetTemplateRevision(node);
            KeyValueString = GetKeyValueString(node);
            SaveEvents = GetSaveEvents(node);
        }

        public void ReadFromControl(FormControl form) {
            Guid = GetGuid(form);
            TemplateGuid = GetTemplateGuid(form);
            TemplateRevision = GetTemplateRevision(form);
            KeyValueString = GetKeyValueString(form);
            SaveEvents = GetSaveEvents(form);
        }

        public void WriteToXml(Writer xmlWriter, XmlNode node) {
            _xmlWriter = xmlWriter;

            // The Guid and revision values go on as attributes of the node, and the save events
            // are then appended as child elements.
            SetDataGuid(node, Guid);
            SetTemplateGuid(node, TemplateGuid);
            SetTemplateRevision(node, TemplateRevision);
            SetKeyValueString(node, KeyValueString);
            SetSaveEvents(node, SaveEvents);
        }

        /// <summary>
        /// Only the data Guid, key values and save events are pushed to the form. Template Guid and
        /// revision are not applied here.
        /// </summary>
        public void ApplyToControl(FormControl form) {
            SetDataGuid(form, Guid);
            SetKeyValueString(form, KeyValueString);
            SetSaveEvents(form, SaveEvents);
        }

        private System.Guid GetGuid(XmlNode node) {
            // A missing Guid attribute gives Guid.Empty rather than an error.
            return _xmlReader.GetAttribute(node, "Guid", System.Guid.Empty);
        }

        private System.Guid GetGuid(FormControl form) {
            return form.GetDataGuid();
        }

        private void SetDataGuid(XmlNode node, System.Guid guid) {
            _xmlWriter.SetAttribute(node, "Guid", guid);
        }

        private void SetDataGuid(FormControl form, System.Guid guid) {
            form.SetDataGuid(guid);
        }

        private System.Guid GetTemplateGuid(XmlNode node) {
            return _xmlReader.GetAttribute(node, "TemplateGuid", System.Guid.Empty);
        }

        private System.Guid GetTemplateGuid(FormControl form) {
            return form.GetTemplateGuid();
        }

        private void SetTemplateGuid(XmlNode node, System.Guid guid) {
            _xmlWriter.SetAttribute(node, "TemplateGuid", guid);
        }

        private string GetKeyValueString(XmlNode node) {
            string defaultValue = null;
            // A typed local is used so that the string overload of GetAttribute is picked, since a
            // bare null would not say which type is meant. A missing attribute therefore gives
            // null.
            return _xmlReader.GetAttribute(node, "KeyValues", defaultValue);
        }

        private string GetKeyValueString(FormControl form) {
            return form.GetKeyValueString();
        }

        private void SetKeyValueString(XmlNode node, string keyValueString) {
            _xmlWriter.SetAttribute(node, "KeyValues", keyValueString);
        }

        private void SetKeyValueString(FormControl form, string keyValueString) {
            form.SetKeyValueString(keyValueString);
        }

        private int GetTemplateRevision(XmlNode node) {
            // A missing revision falls back to Defaults.TEMPLATE_REVISION.
            return _xmlReader.GetAttribute(node, "TemplateRevision", Defaults.TEMPLATE_REVISION);
        }

        private int GetTemplateRevision(FormControl form) {
            return form.GetTemplateRevision();
        }

        private void SetTemplateRevision(XmlNode node, int templateRevision) {
            _xmlWriter.SetAttribute(node, "TemplateRevision", templateRevision);
        }

        /// <summary>
        /// A null node gives an empty list, never null. Each SaveEvent child is read in document
        /// order and built by its own ReadFromXml using the shared reader.
        /// </summary>
        private List<SaveEvent> GetSaveEvents(XmlNode dataNode) {
            var output = new List<SaveEvent>();

            if (dataNode != null) {
                // SelectNodes with this relative name matches only the direct children called
                // SaveEvent, not deeper ones.
                var saveEventNodes = dataNode.SelectNodes("SaveEvent");

                foreach (XmlNode sfRemoteNode in saveEventNodes) {
                    var saveEvent = new SaveEvent();
                    saveEvent.ReadFromXml(_xmlReader, sfRemoteNode);
                    output.Add(saveEvent);
                }
            }

            return output;
        }

        private List<SaveEvent> GetSaveEvents(FormControl form) {
            return form.GetSaveEvents();
        }

        private void SetSaveEvents(XmlNode dataNode, List<SaveEvent> saveEvents) {
            // Each call appends a new child node per event, so writing twice to the same node
            // leaves two sets. A null list throws when the loop starts, while an empty list adds
            // nothing.
            foreach (SaveEvent saveEvent in saveEvents) {
                XmlNode saveEventNode = _xmlWriter.AddChildNode("SaveEvent", dataNode);
                saveEvent.WriteToXml(_xmlWriter, saveEventNode);
            }
        }

        private void SetSaveEvents(FormControl form, List<SaveEvent> saveEvents) {
            form.SetSaveEvents(saveEvents);
        }
    }
}
