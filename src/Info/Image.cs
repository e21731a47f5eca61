/*
 * Holds an image's settings and copies them in four directions between design XML nodes and live
 * ContainerControls. Besides the layout values and the inherited Angle and VisibilityExpression,
 * it keeps only two strings: the picture's path and its content. It has no required, read-only or
 * label values.
 */
namespace Telranor.Forms.Info {
    using System.Xml;

    /// <summary>
    /// Image settings that move between design XML and the live control: the picture's path and,
    /// so the design stays whole when the file moves, its content. All four directions cover the
    /// same fields.
    /// </summary>
    public class Image : Control {
        public string ImagePath { get; set; }
        public string ImageData { get; set; }

        /// <summary>
        /// Page.WriteToXml writes the image under XmlElementName, and Page.ReadFromXml passes that
        /// name to Control.CreateFromXmlElementName to recreate an Image.
        /// </summary>
        public Image() : base() {
            Type = Control.Types.Image;
            XmlElementName = IMAGE_ELEMENT_NAME;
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
            ImagePath = GetImagePath(node);
            // The data follows the path here and in every other direction, keeping the
            // path-then-data order that ApplyToControl relies on.
            ImageData = GetImageData(node);
            VisibilityExpression = GetVisibilityExpression(node);
        }

        /// <summary>
        /// Reads the path and data back from the live control so that a later save carries both. No
        /// reader is stored.
        /// </summary>
        public override void ReadFromControl(ContainerControl control) {
            Name = GetName(control);
            Position = GetPosition(control);
            TabOrder = GetTabOrder(control);
            MobileOrder = GetMobileOrder(control);
            ZIndex = GetZIndex(control);

            // Properties.
            Angle = GetAngle(control);
            ImagePath = GetImagePath(control);
            ImageData = GetImageData(control);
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
            SetImagePath(node, ImagePath);
            SetImageData(node, ImageData);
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
            SetImagePath(control, ImagePath);
            // Reads the path just set, so it must follow SetImagePath.
            SetImageData(control, ImageData);
            SetVisibilityExpression(control, VisibilityExpression);
        }
    }
}
