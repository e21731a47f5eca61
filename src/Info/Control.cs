namespace Telranor.Forms.Info {
    using System.Windows;
    using System.Windows.Media;
    using System.Xml;

    /// <summary>
    /// The settings every control type shares, and the helpers that move each value between the
    /// design XML (attributes named after the properties) and a live container.
    /// </summary>
    public abstract class Control {
        public enum Types { CheckBox, ComboBox, DateTimePicker, EditBox, Image, Label, Line, ListBox, RadioButton, Rectangle, TextBox }

        public const string CHECK_BOX_ELEMENT_NAME = "CheckBox";
        public const string COMBO_BOX_ELEMENT_NAME = "ComboBox";
        public const string DATE_TIME_PICKER_ELEMENT_NAME = "DateTimePicker";
        public const string EDIT_BOX_ELEMENT_NAME = "EditBox";
        public const string IMAGE_ELEMENT_NAME = "Image";
        public const string LABEL_ELEMENT_NAME = "Label";
        public const string LINE_ELEMENT_NAME = "Line";
        public const string LIST_BOX_ELEMENT_NAME = "ListBox";
        public const string RADIO_BUTTON_ELEMENT_NAME = "RadioButton";
        public const string RECTANGLE_ELEMENT_NAME = "Rectangle";
        public const string TEXT_BOX_ELEMENT_NAME = "TextBox";

        protected Reader _xmlReader;
        protected Writer _xmlWriter;

        public Types Type { get; set; }
        public string XmlElementName { get; set; }
        public string Name { get; set; }
        public Position Position { get; set; }
        public int TabOrder { get; set; }
        public int MobileOrder { get; set; }
        public int ZIndex { get; set; }
        public bool IsReadOnly { get; set; }
        public int Angle { get; set; }
        public string VisibilityExpression { get; set; }

        public abstract void ReadFromXml(Reader xmlReader, XmlNode node);
        public abstract void ReadFromControl(ContainerControl control);
        public abstract void WriteToXml(Writer xmlWriter, XmlNode node);
        public abstract void ApplyToControl(ContainerControl control);

        /// <summary>
        /// A new, empty object for the container's type, or null for a type with none yet.
        /// </summary>
        public static Control CreateFromContainer(ContainerControl container) {
            switch (container.Type) {
                case ContainerControl.Types.CheckBox:
                    return new CheckBox();
                default:
                    return null;
            }
        }

        // Name: the container's field name.
        protected string GetName(XmlNode node) {
            return _xmlReader.GetAttribute(node, "Name", "");
        }

        protected string GetName(ContainerControl control) {
            return control.FieldName;
        }

        protected void SetName(XmlNode node, string name) {
            _xmlWriter.SetAttribute(node, "Name", name);
        }

        protected void SetName(ContainerControl control, string name) {
            control.FieldName = name;
        }

        protected Position GetPosition(XmlNode node) {
            return new Position {
                Left = _xmlReader.GetAttribute(node, "Left", 0.0),
                Top = _xmlReader.GetAttribute(node, "Top", 0.0),
                Width = _xmlReader.GetAttribute(node, "Width", 0.0),
                Height = _xmlReader.GetAttribute(node, "Height", 0.0)
            };
        }

        protected Position GetPosition(ContainerControl control) {
            return new Position { Left = control.Left, Top = control.Top, Width = control.Width, Height = control.Height };
        }

        protected void SetPosition(XmlNode node, Position position) {
            _xmlWriter.SetAttribute(node, "Left", position.Left);
            _xmlWriter.SetAttribute(node, "Top", position.Top);
            _xmlWriter.SetAttribute(node, "Width", position.Width);
            _xmlWriter.SetAttribute(node, "Height", position.Height);
        }

        protected void SetPosition(ContainerControl control, Position position) {
            control.Left = position.Left;
            control.Top = position.Top;
            control.Width = position.Width;
            control.Height = position.Height;
        }

        protected int GetTabOrder(XmlNode node) {
            return _xmlReader.GetAttribute(node, "TabOrder", 0);
        }

        protected int GetTabOrder(ContainerControl control) {
            return control.TabOrder;
        }

        protected void SetTabOrder(XmlNode node, int tabOrder) {
            _xmlWriter.SetAttribute(node, "TabOrder", tabOrder);
        }

        protected void SetTabOrder(ContainerControl control, int tabOrder) {
            control.TabOrder = tabOrder;
        }

        protected int GetMobileOrder(XmlNode node) {
            return _xmlReader.GetAttribute(node, "MobileOrder", 0);
        }

        protected int GetMobileOrder(ContainerControl control) {
            return control.MobileOrder;
        }

        protected void SetMobileOrder(XmlNode node, int mobileOrder) {
            _xmlWriter.SetAttribute(node, "MobileOrder", mobileOrder);
        }

        protected void SetMobileOrder(ContainerControl control, int mobileOrder) {
            control.MobileOrder = mobileOrder;
        }

        protected int GetZIndex(XmlNode node) {
            return _xmlReader.GetAttribute(node, "ZIndex", 0);
        }

        protected int GetZIndex(ContainerControl control) {
            return System.Windows.Controls.Panel.GetZIndex(control);
        }

        protected void SetZIndex(XmlNode node, int zIndex) {
            _xmlWriter.SetAttribute(node, "ZIndex", zIndex);
        }

        protected void SetZIndex(ContainerControl control, int zIndex) {
            System.Windows.Controls.Panel.SetZIndex(control, zIndex);
        }

        protected bool GetIsReadOnly(XmlNode node) {
            return _xmlReader.GetAttribute(node, "IsReadOnly", false);
        }

        protected bool GetIsReadOnly(ContainerControl control) {
            return control.IsReadOnly;
        }

        protected void SetIsReadOnly(XmlNode node, bool isReadOnly) {
            _xmlWriter.SetAttribute(node, "IsReadOnly", isReadOnly);
        }

        protected void SetIsReadOnly(ContainerControl control, bool isReadOnly) {
            control.IsReadOnly = isReadOnly;
        }

        protected int GetAngle(XmlNode node) {
            return _xmlReader.GetAttribute(node, "Angle", 0);
        }

        protected int GetAngle(ContainerControl control) {
            return control.Angle;
        }

        protected void SetAngle(XmlNode node, int angle) {
            _xmlWriter.SetAttribute(node, "Angle", angle);
        }

        protected void SetAngle(ContainerControl control, int angle) {
            control.Angle = angle;
        }

        protected bool GetIsChecked(XmlNode node) {
            return _xmlReader.GetAttribute(node, "IsChecked", false);
        }

        protected bool GetIsChecked(ContainerControl control) {
            return control.IsChecked;
        }

        protected void SetIsChecked(XmlNode node, bool isChecked) {
            _xmlWriter.SetAttribute(node, "IsChecked", isChecked);
        }

        protected void SetIsChecked(ContainerControl control, bool isChecked) {
            control.IsChecked = isChecked;
        }

        protected string GetText(XmlNode node) {
            return _xmlReader.GetAttribute(node, "Text", "");
        }

        protected string GetText(ContainerControl control) {
            return control.Text;
        }

        protected void SetText(XmlNode node, string text) {
            _xmlWriter.SetAttribute(node, "Text", text);
        }

        protected void SetText(ContainerControl control, string text) {
            control.Text = text;
        }

        // A missing font reads as WPF's default, Segoe UI at 12.
        protected Font GetFont(XmlNode node) {
            return new Font {
                Family = _xmlReader.GetAttribute(node, "FontFamily", "Segoe UI"),
                Size = _xmlReader.GetAttribute(node, "FontSize", 12.0),
                IsBold = _xmlReader.GetAttribute(node, "IsBold", false),
                IsItalics = _xmlReader.GetAttribute(node, "IsItalics", false),
                IsUnderlined = _xmlReader.GetAttribute(node, "IsUnderlined", false)
            };
        }

        protected Font GetFont(ContainerControl control) {
            return new Font {
                Family = control.FontFamily_.Source,
                Size = control.FontSize_,
                IsBold = control.IsBold,
                IsItalics = control.IsItalics,
                IsUnderlined = control.IsUnderlined
            };
        }

        protected void SetFont(XmlNode node, Font font) {
            _xmlWriter.SetAttribute(node, "FontFamily", font.Family);
            _xmlWriter.SetAttribute(node, "FontSize", font.Size);
            _xmlWriter.SetAttribute(node, "IsBold", font.IsBold);
            _xmlWriter.SetAttribute(node, "IsItalics", font.IsItalics);
            _xmlWriter.SetAttribute(node, "IsUnderlined", font.IsUnderlined);
        }

        protected void SetFont(ContainerControl control, Font font) {
            control.FontFamily_ = new FontFamily(font.Family);
            control.FontSize_ = font.Size;
            control.IsBold = font.IsBold;
            control.IsItalics = font.IsItalics;
            control.IsUnderlined = font.IsUnderlined;
        }

        protected HorizontalAlignment GetHorizontalTextAlignment(XmlNode node) {
            return _xmlReader.GetAttribute(node, "HorizontalTextAlignment", HorizontalAlignment.Left);
        }

        protected HorizontalAlignment GetHorizontalTextAlignment(ContainerControl control) {
            return control.HorizontalTextAlignment;
        }

        protected void SetHorizontalTextAlignment(XmlNode node, HorizontalAlignment alignment) {
            _xmlWriter.SetAttribute(node, "HorizontalTextAlignment", alignment);
        }

        protected void SetHorizontalTextAlignment(ContainerControl control, HorizontalAlignment alignment) {
            control.HorizontalTextAlignment = alignment;
        }

        protected VerticalAlignment GetVerticalTextAlignment(XmlNode node) {
            return _xmlReader.GetAttribute(node, "VerticalTextAlignment", VerticalAlignment.Center);
        }

        protected VerticalAlignment GetVerticalTextAlignment(ContainerControl control) {
            return control.VerticalTextAlignment;
        }

        protected void SetVerticalTextAlignment(XmlNode node, VerticalAlignment alignment) {
            _xmlWriter.SetAttribute(node, "VerticalTextAlignment", alignment);
        }

        protected void SetVerticalTextAlignment(ContainerControl control, VerticalAlignment alignment) {
            control.VerticalTextAlignment = alignment;
        }

        protected Color GetBackgroundColor(XmlNode node) {
            return _xmlReader.GetAttribute(node, "BackgroundColor", Colors.Transparent);
        }

        protected Color GetBackgroundColor(ContainerControl control) {
            return control.BackgroundColor;
        }

        protected void SetBackgroundColor(XmlNode node, Color color) {
            _xmlWriter.SetAttribute(node, "BackgroundColor", color);
        }

        protected void SetBackgroundColor(ContainerControl control, Color color) {
            control.BackgroundColor = color;
        }

        protected string GetLabelName(XmlNode node) {
            return _xmlReader.GetAttribute(node, "LabelName", "");
        }

        protected string GetLabelName(ContainerControl control) {
            return control.LabelName;
        }

        protected void SetLabelName(XmlNode node, string labelName) {
            _xmlWriter.SetAttribute(node, "LabelName", labelName);
        }

        protected void SetLabelName(ContainerControl control, string labelName) {
            control.LabelName = labelName;
        }

        protected string GetVisibilityExpression(XmlNode node) {
            return _xmlReader.GetAttribute(node, "VisibilityExpression", "");
        }

        protected string GetVisibilityExpression(ContainerControl control) {
            return control.VisibilityExpression;
        }

        protected void SetVisibilityExpression(XmlNode node, string visibilityExpression) {
            _xmlWriter.SetAttribute(node, "VisibilityExpression", visibilityExpression);
        }

        protected void SetVisibilityExpression(ContainerControl control, string visibilityExpression) {
            control.VisibilityExpression = visibilityExpression;
        }
    }
}
