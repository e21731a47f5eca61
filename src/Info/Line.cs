/*
 * Holds a line's settings and copies them in four directions between design XML nodes and live
 * ContainerControls. After the layout values, each direction moves the color, thickness, style
 * type and slope, then VisibilityExpression. It keeps no Angle, read-only or text values, and the
 * slope alone sets which way the line runs across its box.
 */
namespace Telranor.Forms.Info {
    using System.Xml;
    using System.Windows.Media;

    /// <summary>
    /// Line settings, with the slope of the line across its box, that move between design XML and
    /// the live control. All four directions cover the same fields.
    /// </summary>
    public class Line : Control {
        public Color LineColor { get; set; }
        public double LineThickness { get; set; }
        public LineStyle.Types LineStyleType { get; set; }
        public LineSlopes LineSlope { get; set; }

        /// <summary>
        /// Page.WriteToXml writes the line under XmlElementName, and Page.ReadFromXml passes that
        /// name to Control.CreateFromXmlElementName to recreate a Line.
        /// </summary>
        public Line() : base() {
            Type = Control.Types.Line;
            XmlElementName = LINE_ELEMENT_NAME;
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
            LineColor = GetLineColor(node);
            LineThickness = GetLineThickness(node);
            LineStyleType = GetLineStyleType(node);
            LineSlope = GetLineSlope(node);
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
            LineColor = GetLineColor(control);
            LineThickness = GetLineThickness(control);
            LineStyleType = GetLineStyleType(control);
            LineSlope = GetLineSlope(control);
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
            SetLineColor(node, LineColor);
            SetLineThickness(node, LineThickness);
            SetLineStyleType(node, LineStyleType);
            SetLineSlope(node, LineSlope);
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
            SetLineColor(control, LineColor);
            SetLineThickness(control, LineThickness);
            SetLineStyleType(control, LineStyleType);
            SetLineSlope(control, LineSlope);
            SetVisibilityExpression(control, VisibilityExpression);
        }
    }
}
