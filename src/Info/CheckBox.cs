/*
 * Holds a check box's position, order, text, font, alignment, colour, checked state and visibility
 * expression, and copies them between an XML node, a live ContainerControl and this object.
 * ReadFromXml and ReadFromControl fill the properties, and WriteToXml and ApplyToControl copy them
 * back out, each going through the same fields in the same order. The reading and writing is done
 * by Get and Set helpers from the Control base class. The XML paths first store the Reader or
 * Writer in a field, because the helpers reach the XML only through that field.
 */
namespace Telranor.Forms.Info {
    using System.Xml;
    using System.Windows.Media;
    using System.Windows;

    public class CheckBox : Control {
        public bool IsChecked { get; set; }

        public string Text { get; set; }
        public Font Font { get; set; }
        public HorizontalAlignment HorizontalTextAlignment { get; set; }
        public VerticalAlignment VerticalTextAlignment { get; set; }
        public Color BackgroundColor { get; set; }
        public string LabelName { get; set; }

        public CheckBox() : base() {
            // Type and element name are fixed here, so every instance counts as a check box before
            // any read or write happens.
            Type = Control.Types.CheckBox;
            XmlElementName = CHECK_BOX_ELEMENT_NAME;
        }

        public override void ReadFromXml(Reader xmlReader, XmlNode node) {
            // This has to come first: the Get helpers below read through _xmlReader, so calling
            // them before this line would use the reader from an earlier call, or none at all.
            _xmlReader = xmlReader;

            Name = GetName(node);
            Position = GetPosition(node);
            TabOrder = GetTabOrder(node);
            MobileOrder = GetMobileOrder(node);
            ZIndex = GetZIndex(node);

            // Properties.
            IsReadOnly = GetIsReadOnly(node);
            Angle = GetAngle(node);
            IsChecked = GetIsChecked(node);
            Text = GetText(node);
            Font = GetFont(node);
            HorizontalTextAlignment = GetHorizontalTextAlignment(node);
            VerticalTextAlignment = GetVerticalTextAlignment(node);
            BackgroundColor = GetBackgroundColor(node);
            LabelName = GetLabelName(node);
            VisibilityExpression = GetVisibilityExpression(node);
        }

        /// <summary>
        /// No reader is needed here, because each value is taken straight from the live control.
        /// </summary>
        public override void ReadFromControl(ContainerControl control) {
            Name = GetName(control);
            Position = GetPosition(control);
            TabOrder = GetTabOrder(control);
            MobileOrder = GetMobileOrder(control);
            ZIndex = GetZIndex(control);

            // Properties.
            IsReadOnly = GetIsReadOnly(control);
            Angle = GetAngle(control);
            IsChecked = GetIsChecked(control);
            Text = GetText(control);
            Font = GetFont(control);
            HorizontalTextAlignment = GetHorizontalTextAlignment(control);
            VerticalTextAlignment = GetVerticalTextAlignment(control);
            BackgroundColor = GetBackgroundColor(control);
            LabelName = GetLabelName(control);
            VisibilityExpression = GetVisibilityExpression(control);
        }

        public override void WriteToXml(Writer xmlWriter, XmlNode node) {
            // As with reading, the Set helpers write through _xmlWriter, so it must be assigned
            // before any of them runs.
            _xmlWriter = xmlWriter;

            SetName(node, Name);
            SetPosition(node, Position);
            SetTabOrder(node, TabOrder);
            SetMobileOrder(node, MobileOrder);
            SetZIndex(node, ZIndex);

            // Properties.
            SetIsReadOnly(node, IsReadOnly);
            SetAngle(node, Angle);
            SetIsChecked(node, IsChecked);
            SetText(node, Text);
            SetFont(node, Font);
            SetHorizontalTextAlignment(node, HorizontalTextAlignment);
            SetVerticalTextAlignment(node, VerticalTextAlignment);
            SetBackgroundColor(node, BackgroundColor);
            SetLabelName(node, LabelName);
            SetVisibilityExpression(node, VisibilityExpression);
        }

        /// <summary>
        /// This copies the stored values onto an existing control rather than creating one, so the
        /// control must already exist. The fields are set in the same order as in WriteToXml.
        /// </summary>
        public override void ApplyToControl(ContainerControl control) {
            SetName(control, Name);
            SetPosition(control, Position);
            SetTabOrder(control, TabOrder);
            SetMobileOrder(control, MobileOrder);
            SetZIndex(control, ZIndex);

            // Properties.
            SetIsReadOnly(control, IsReadOnly);
            SetAngle(control, Angle);
            SetIsChecked(control, IsChecked);
            SetText(control, Text);
            SetFont(control, Font);
            SetHorizontalTextAlignment(control, HorizontalTextAlignment);
            SetVerticalTextAlignment(control, VerticalTextAlignment);
            SetBackgroundColor(control, BackgroundColor);
            SetLabelName(control, LabelName);
            SetVisibilityExpression(control, VisibilityExpression);
        }
    }
}
