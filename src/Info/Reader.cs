namespace Telranor.Forms.Info {
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml;

    /// <summary>
    /// Reads typed attribute values; a missing or unreadable attribute gives the default.
    /// </summary>
    public class Reader {
        private static string GetValue(XmlNode node, string name) {
            return node.Attributes?[name]?.Value;
        }

        public string GetAttribute(XmlNode node, string name, string defaultValue) {
            return GetValue(node, name) ?? defaultValue;
        }

        public int GetAttribute(XmlNode node, string name, int defaultValue) {
            return Conversion.StringToInt(GetValue(node, name), defaultValue);
        }

        public double GetAttribute(XmlNode node, string name, double defaultValue) {
            return Conversion.StringToDouble(GetValue(node, name), defaultValue);
        }

        public bool GetAttribute(XmlNode node, string name, bool defaultValue) {
            return Conversion.StringToBool(GetValue(node, name), defaultValue);
        }

        public Guid GetAttribute(XmlNode node, string name, Guid defaultValue) {
            return Guid.TryParse(GetValue(node, name), out Guid result) ? result : defaultValue;
        }

        public DateTime GetAttribute(XmlNode node, string name, DateTime defaultValue) {
            string value = GetValue(node, name);
            return value == null ? defaultValue : Conversion.UtcStringToLocalDateTime(value);
        }

        public Color GetAttribute(XmlNode node, string name, Color defaultValue) {
            return Conversion.HexCodeToColor(GetValue(node, name), defaultValue);
        }

        public HorizontalAlignment GetAttribute(XmlNode node, string name, HorizontalAlignment defaultValue) {
            return Conversion.StringToHorizontalAlignment(GetValue(node, name), defaultValue);
        }

        public VerticalAlignment GetAttribute(XmlNode node, string name, VerticalAlignment defaultValue) {
            return Conversion.StringToVerticalAlignment(GetValue(node, name), defaultValue);
        }

        public LineStyle.Types GetAttribute(XmlNode node, string name, LineStyle.Types defaultValue) {
            return Conversion.StringToLineStyle(GetValue(node, name), defaultValue);
        }

        public LineSlopes GetAttribute(XmlNode node, string name, LineSlopes defaultValue) {
            return Conversion.StringToLineSlope(GetValue(node, name), defaultValue);
        }

        public MobileKeyboard GetAttribute(XmlNode node, string name, MobileKeyboard defaultValue) {
            return Conversion.StringToMobileKeyboard(GetValue(node, name), defaultValue);
        }
    }
}
