namespace Telranor.Forms.Info {
    using System.Xml;
    using System.Windows.Media;

    /// <summary>
    /// Rectangle settings that move between design XML and the live control. All four directions
    /// cover the same fields.
    /// </summary>
    public class Rectangle : Control {
        public Color BackgroundColor { get; set; }
        public Color LineColor { get; set; }
        public double LineThickness { get; set; }
        public LineStyle.Types LineStyleType { get; set; }
        public int CornerRadius { get; set; }

        public Rectangle() : base() {
            Type = Control.Types.Rectangle;
            XmlElementName = RECTANGLE_ELEMENT_NAME;
        }

        public override void ReadFromXml(Reader xmlReader, XmlNode node) {
            _xmlReader = xmlReader;

            Name = GetName(node);
            Position = GetPosition(node);
            TabOrder = GetTabOrder(node);
            MobileOrder = GetMobileOrder(node);
            ZIndex = GetZIndex(node);

            // Properties.
            Angle = GetAngle(node);
            BackgroundColor = GetBackgroundColor(node);
            LineColor = GetLineColor(node);
            LineThickness = GetLineThickness(node);
            LineStyleType = GetLineStyleType(node);
            CornerRadius = GetCornerRadius(node);
            VisibilityExpression = GetVisibilityExpression(node);
        }

        public override void ReadFromControl(ContainerControl control) {
            Name = GetName(control);
            Position = GetPosition(control);
            TabOrder = GetTabOrder(control);
            MobileOrder = GetMobileOrder(control);
            ZIndex = GetZIndex(control);

            // Properties.
            Angle = GetAngle(control);
            BackgroundColor = GetBackgroundColor(control);
            LineColor = GetLineColor(control);
            LineThickness = GetLineThickness(control);
            LineStyleType = GetLineStyleType(control);
            CornerRadius = GetCornerRadius(control);
            VisibilityExpression = GetVisibilityExpression(control);
        }

        public override void WriteToXml(Writer xmlWriter, XmlNode node) {
            _xmlWriter = xmlWriter;

            SetName(node, Name);
            SetPosition(node, Position);
            SetTabOrder(node, TabOrder);
            SetMobileOrder(node, MobileOrder);
            SetZIndex(node, ZIndex);

            // Properties.
            SetAngle(node, Angle);
            SetBackgroundColor(node, BackgroundColor);
            SetLineColor(node, LineColor);
            SetLineThickness(node, LineThickness);
            SetLineStyleType(node, LineStyleType);
            SetCornerRadius(node, CornerRadius);
            SetVisibilityExpression(node, VisibilityExpression);
        }

        public override void ApplyToControl(ContainerControl control) {
            SetName(control, Name);
            SetPosition(control, Position);
            SetTabOrder(control, TabOrder);
            SetMobileOrder(control, MobileOrder);
            SetZIndex(control, ZIndex);

            // Properties.
            SetAngle(control, Angle);
            SetBackgroundColor(control, BackgroundColor);
            SetLineColor(control, LineColor);
            SetLineThickness(control, LineThickness);
            SetLineStyleType(control, LineStyleType);
            SetCornerRadius(control, CornerRadius);
            SetVisibilityExpression(control, VisibilityExpression);
        }
    }
}
