/*
 * Holds a label's settings as plain properties and copies them in four directions between design
 * XML nodes and live ContainerControls. Each direction first handles the layout values (name,
 * position, tab order, mobile order, z-index), then Angle, the text, its color, font and
 * alignments, the background color and VisibilityExpression, in that order. It has no required,
 * read-only or label-name values, unlike the input controls. A Page rebuilds the label from its
 * XML element name and writes it back under XmlElementName.
 */
namespace Telranor.Forms.Info {
    using System.Xml;
    using System.Windows.Media;
    using System.Windows;

    /// <summary>
    /// Label settings that move between design XML and the live control. All four directions cover
    /// the same fields.
    /// </summary>
    public class Label : Control {
        public string Text { get; set; }
        public Color TextColor { get; set; }
        public Font Font { get; set; }
        public HorizontalAlignment HorizontalTextAlignment { get; set; }
        public VerticalAlignment VerticalTextAlignment { get; set; }
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// Page.WriteToXml writes the label under XmlElementName, and Page.ReadFromXml passes that
        /// name to Control.CreateFromXmlElementName to recreate a Label.
        /// </summary>
        public Label() : base() {
            Type = Control.Types.Label;
            XmlElementName = LABEL_ELEMENT_NAME;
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
            Angle = GetAngle(node);
            Text = GetText(node);
            TextColor = GetTextColor(node);
            Font = GetFont(node);
            HorizontalTextAlignment = GetHorizontalTextAlignment(node);
            VerticalTextAlignment = GetVerticalTextAlignment(node);
            BackgroundColor = GetBackgroundColor(node);
            VisibilityExpression = GetVisibilityExpression(node);
        }

        /// <summary>
        /// Fills the same properties from a live control in the same order as ReadFromXml, so a
        /// later WriteToXml or ApplyToControl reproduces it. No reader is stored.
        /// </summary>
        public override void ReadFromControl(ContainerControl control) {
            Name = GetName(control);
            Position = GetPosition(control);
            TabOrder = GetTabOrder(control);
            MobileOrder = GetMobileOrder(control);
            ZIndex = GetZIndex(control);

            // Properties.
            Angle = GetAngle(control);
            Text = GetText(control);
            TextColor = GetTextColor(control);
            Font = GetFont(control);
            HorizontalTextAlignment = GetHorizontalTextAlignment(control);
            VerticalTextAlignment = GetVerticalTextAlignment(control);
            BackgroundColor = GetBackgroundColor(control);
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
            SetAngle(node, Angle);
            SetText(node, Text);
            SetTextColor(node, TextColor);
            SetFont(node, Font);
            SetHorizontalTextAlignment(node, HorizontalTextAlignment);
            SetVerticalTextAlignment(node, VerticalTextAlignment);
            SetBackgroundColor(node, BackgroundColor);
            SetVisibilityExpression(node, VisibilityExpression);
        }

        /// <summary>
        /// Pushes each stored value onto the live control in the order the other three methods use.
        /// No writer is stored.
        /// </summary>
        public override void ApplyToControl(ContainerControl control) {
            SetName(control, Name);
            SetPosition(control, Position);
            SetTabOrder(control, TabOrder);
            SetMobileOrder(control, MobileOrder);
            SetZIndex(control, ZIndex);

            // Properties.
            SetAngle(control, Angle);
            SetText(control, Text);
            SetTextColor(control, TextColor);
            SetFont(control, Font);
            SetHorizontalTextAlignment(control, HorizontalTextAlignment);
            SetVerticalTextAlignment(control, VerticalTextAlignment);
            SetBackgroundColor(control, BackgroundColor);
            SetVisibilityExpression(control, VisibilityExpression);
        }
    }
}
