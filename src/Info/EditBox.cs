/*
 * Holds an edit box's settings as plain properties and copies them in four directions: from a
 * design XML node, from a live ContainerControl, back to a node, and onto a control. Each
 * direction first handles the layout values (name, position, tab order, mobile order, z-index),
 * then the box's own values in one fixed sequence, with Format right after Text and MobileKeyboard
 * just before LabelName. IsReadOnly, Angle and VisibilityExpression are inherited from Control. A
 * Page rebuilds the box from its XML element name and writes it back under XmlElementName.
 */
namespace Telranor.Forms.Info {
    using System.Xml;
    using System.Windows.Media;
    using System.Windows;

    /// <summary>
    /// Edit box settings, with its input format and mobile keyboard, that move between design XML
    /// and the live control. All four directions cover the same fields.
    /// </summary>
    public class EditBox : Control {
        public bool IsRequired { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Carried alongside Text in all four directions, always right after it.
        /// </summary>
        public string Format { get; set; }
        public Color TextColor { get; set; }
        public Font Font { get; set; }
        public HorizontalAlignment HorizontalTextAlignment { get; set; }
        public VerticalAlignment VerticalTextAlignment { get; set; }
        public Color BackgroundColor { get; set; }
        public MobileKeyboard MobileKeyboard { get; set; }
        public string LabelName { get; set; }

        /// <summary>
        /// Page.WriteToXml writes the box under XmlElementName, and Page.ReadFromXml passes that
        /// name to Control.CreateFromXmlElementName to recreate an EditBox.
        /// </summary>
        public EditBox() : base() {
            Type = Control.Types.EditBox;
            XmlElementName = EDIT_BOX_ELEMENT_NAME;
        }

        public override void ReadFromXml(Reader xmlReader, XmlNode node) {
            // The getters below are passed only the node, so the reader is kept in a field before
            // any of them runs.
            _xmlReader = xmlReader;

            Name = GetName(node);
            Position = GetPosition(node);
            TabOrder = GetTabOrder(node);
            MobileOrder = GetMobileOrder(node);
            ZIndex = GetZIndex(node);

            // Properties.
            IsRequired = GetIsRequired(node);
            IsReadOnly = GetIsReadOnly(node);
            Angle = GetAngle(node);
            Text = GetText(node);
            Format = GetFormat(node);
            TextColor = GetTextColor(node);
            Font = GetFont(node);
            HorizontalTextAlignment = GetHorizontalTextAlignment(node);
            VerticalTextAlignment = GetVerticalTextAlignment(node);
            BackgroundColor = GetBackgroundColor(node);
            MobileKeyboard = GetMobileKeyboard(node);
            LabelName = GetLabelName(node);
            VisibilityExpression = GetVisibilityExpression(node);
        }

        /// <summary>
        /// Fills the same properties from a live control in the same order as ReadFromXml, so a
        /// later WriteToXml or ApplyToControl reproduces it. No reader is stored here.
        /// </summary>
        public override void ReadFromControl(ContainerControl control) {
            Name = GetName(control);
            Position = GetPosition(control);
            TabOrder = GetTabOrder(control);
            MobileOrder = GetMobileOrder(control);
            ZIndex = GetZIndex(control);

            // Properties.
            IsRequired = GetIsRequired(control);
            IsReadOnly = GetIsReadOnly(control);
            Angle = GetAngle(control);
            Text = GetText(control);
            Format = GetFormat(control);
            TextColor = GetTextColor(control);
            Font = GetFont(control);
            HorizontalTextAlignment = GetHorizontalTextAlignment(control);
            VerticalTextAlignment = GetVerticalTextAlignment(control);
            BackgroundColor = GetBackgroundColor(control);
            MobileKeyboard = GetMobileKeyboard(control);
            LabelName = GetLabelName(control);
            VisibilityExpression = GetVisibilityExpression(control);
        }

        public override void WriteToXml(Writer xmlWriter, XmlNode node) {
            // Kept before any setter runs, because the setters below are given only the node and
            // the value.
            _xmlWriter = xmlWriter;

            SetName(node, Name);
            SetPosition(node, Position);
            SetTabOrder(node, TabOrder);
            SetMobileOrder(node, MobileOrder);
            SetZIndex(node, ZIndex);

            // Properties.
            SetIsRequired(node, IsRequired);
            SetIsReadOnly(node, IsReadOnly);
            SetAngle(node, Angle);
            SetText(node, Text);
            SetFormat(node, Format);
            SetTextColor(node, TextColor);
            SetFont(node, Font);
            SetHorizontalTextAlignment(node, HorizontalTextAlignment);
            SetVerticalTextAlignment(node, VerticalTextAlignment);
            SetBackgroundColor(node, BackgroundColor);
            SetMobileKeyboard(node, MobileKeyboard);
            SetLabelName(node, LabelName);
            SetVisibilityExpression(node, VisibilityExpression);
        }

        /// <summary>
        /// Pushes each stored value onto the live control, format and mobile keyboard included, in
        /// the order the other three methods use. No writer is stored.
        /// </summary>
        public override void ApplyToControl(ContainerControl control) {
            SetName(control, Name);
            SetPosition(control, Position);
            SetTabOrder(control, TabOrder);
            SetMobileOrder(control, MobileOrder);
            SetZIndex(control, ZIndex);

            // Properties.
            SetIsRequired(control, IsRequired);
            SetIsReadOnly(control, IsReadOnly);
            SetAngle(control, Angle);
            SetText(control, Text);
            SetFormat(control, Format);
            SetTextColor(control, TextColor);
            SetFont(control, Font);
            SetHorizontalTextAlignment(control, HorizontalTextAlignment);
            SetVerticalTextAlignment(control, VerticalTextAlignment);
            SetBackgroundColor(control, BackgroundColor);
            SetMobileKeyboard(control, MobileKeyboard);
            // LabelName is applied after MobileKeyboard and just before VisibilityExpression, the
            // same position it has in every other direction.
            SetLabelName(control, LabelName);
            SetVisibilityExpression(control, VisibilityExpression);
        }
    }
}
