/*
 * Defines the settings every control type shares and the helpers that carry each setting between a
 * design XML element and a live ContainerControl. A subclass holds the values and implements four
 * moves (ReadFromXml, ReadFromControl, WriteToXml, ApplyToControl), each a run of the paired Get
 * and Set helpers defined here. The node helpers read and write through the _xmlReader and
 * _xmlWriter fields, so a subclass must store the reader or writer before calling them. Each XML
 * getter names its own default for a missing attribute. Two static factories turn a container's
 * type or an element name into an empty subclass object.
 */
namespace Telranor.Forms.Info {
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml;

    /// <summary>
    /// The settings every control type shares, and the helpers that move each value between the
    /// design XML (attributes named after the properties) and a live container.
    /// </summary>
    public abstract class Control {
        /// <summary>
        /// Set by each subclass constructor, as ComboBox sets Types.ComboBox; the eleven names
        /// match the eleven ContainerControl.Types cases CreateFromContainer handles.
        /// </summary>
        public enum Types { CheckBox, ComboBox, DateTimePicker, EditBox, Image, Label, Line, ListBox, RadioButton, Rectangle, TextBox }

        /// <summary>
        /// Each string is a case in CreateFromXmlElementName, and ComboBox copies its own into
        /// XmlElementName; renaming one makes elements carrying the old name come back as null.
        /// </summary>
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

        /// <summary>
        /// Stored by a subclass's ReadFromXml or WriteToXml; every helper taking an XmlNode goes
        /// through one of these two fields, so calling it earlier fails on a null field or uses a
        /// stale reader or writer.
        /// </summary>
        protected Reader _xmlReader;
        protected Writer _xmlWriter;

        public Types Type { get; set; }
        public string XmlElementName { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Left, Top, Width and Height as doubles, copied one for one to the XML attributes of
        /// those names and to the control's properties.
        /// </summary>
        public Position Position { get; set; }
        public int TabOrder { get; set; }
        public int MobileOrder { get; set; }
        public int ZIndex { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// A whole number of degrees or steps as the control holds it; a missing Angle attribute
        /// reads as 0.
        /// </summary>
        public int Angle { get; set; }
        /// <summary>
        /// Only stored and copied in this class, never evaluated; a missing attribute reads as an
        /// empty string.
        /// </summary>
        public string VisibilityExpression { get; set; }

        /// <summary>
        /// Every subclass fills in all four; the XML pair take the reader or writer because the
        /// helpers below depend on the field it is stored in.
        /// </summary>
        public abstract void ReadFromXml(Reader xmlReader, XmlNode node);
        public abstract void ReadFromControl(ContainerControl control);
        public abstract void WriteToXml(Writer xmlWriter, XmlNode node);
        public abstract void ApplyToControl(ContainerControl control);

        /// <summary>
        /// A new, empty object for the container's type, or null for a type with none yet.
        /// </summary>
        public static Control CreateFromContainer(ContainerControl container) {
            // Keyed on the live control's type; the object holds only its constructor values until
            // ReadFromControl fills it.
            switch (container.Type) {
                case ContainerControl.Types.CheckBox:
                    return new CheckBox();
                case ContainerControl.Types.ComboBox:
                    return new ComboBox();
                case ContainerControl.Types.DateTimePicker:
                    return new DateTimePicker();
                case ContainerControl.Types.EditBox:
                    return new EditBox();
                case ContainerControl.Types.Image:
                    return new Image();
                case ContainerControl.Types.Label:
                    return new Label();
                case ContainerControl.Types.Line:
                    return new Line();
                case ContainerControl.Types.ListBox:
                    return new ListBox();
                case ContainerControl.Types.RadioButton:
                    return new RadioButton();
                case ContainerControl.Types.Rectangle:
                    return new Rectangle();
                case ContainerControl.Types.TextBox:
                    return new TextBox();
                default:
                    return null;
            }
        }

        /// <summary>
        /// A new, empty object for a design element name, or null for a name that is no control.
        /// </summary>
        public static Control CreateFromXmlElementName(string elementName) {
            // A string switch compares exactly, so "comboBox" or "COMBOBOX" falls to the default
            // and returns null, just like an unknown element name.
            switch (elementName) {
                case CHECK_BOX_ELEMENT_NAME:
                    return new CheckBox();
                case COMBO_BOX_ELEMENT_NAME:
                    return new ComboBox();
                case DATE_TIME_PICKER_ELEMENT_NAME:
                    return new DateTimePicker();
                case EDIT_BOX_ELEMENT_NAME:
                    return new EditBox();
                case IMAGE_ELEMENT_NAME:
                    return new Image();
                case LABEL_ELEMENT_NAME:
                    return new Label();
                case LINE_ELEMENT_NAME:
                    return new Line();
                case LIST_BOX_ELEMENT_NAME:
                    return new ListBox();
                case RADIO_BUTTON_ELEMENT_NAME:
                    return new RadioButton();
                case RECTANGLE_ELEMENT_NAME:
                    return new Rectangle();
                case TEXT_BOX_ELEMENT_NAME:
                    return new TextBox();
                default:
                    return null;
            }
        }

        // Name: the container's field name.
        protected string GetName(XmlNode node) {
            // An element without a Name attribute reads as an empty string rather than null.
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

        /// <summary>
        /// Each side defaults to 0.0 on its own, so an element with Left and Top but no Width or
        /// Height gives a 0 by 0 box at that point.
        /// </summary>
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

        /// <summary>
        /// All four attributes are written every time, zeros included.
        /// </summary>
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
            // TabOrder and MobileOrder both default to 0, so several elements lacking the
            // attribute all share order 0.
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
            // ZIndex is the attached Panel.ZIndex value set on the control, so it is read and
            // written on the control itself while it only affects stacking inside a Panel parent.
            return System.Windows.Controls.Panel.GetZIndex(control);
        }

        protected void SetZIndex(XmlNode node, int zIndex) {
            _xmlWriter.SetAttribute(node, "ZIndex", zIndex);
        }

        protected void SetZIndex(ContainerControl control, int zIndex) {
            System.Windows.Controls.Panel.SetZIndex(control, zIndex);
        }

        protected bool GetIsReadOnly(XmlNode node) {
            // IsReadOnly, like IsRequired and IsChecked, reads as false when the attribute is
            // absent.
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
            // The type of the default passed to GetAttribute decides which form of it is used and
            // so the type returned; here false makes it a bool.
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
            // Text has an empty string as its missing value, as do Name, LabelName,
            // VisibilityExpression, GroupName, Format and ImagePath.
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
            // Each of the five attributes falls back on its own, so an element with only
            // FontSize="14" and IsBold="true" reads as Segoe UI, size 14, bold, not italic, not
            // underlined.
            return new Font {
                Family = _xmlReader.GetAttribute(node, "FontFamily", "Segoe UI"),
                Size = _xmlReader.GetAttribute(node, "FontSize", 12.0),
                IsBold = _xmlReader.GetAttribute(node, "IsBold", false),
                IsItalics = _xmlReader.GetAttribute(node, "IsItalics", false),
                IsUnderlined = _xmlReader.GetAttribute(node, "IsUnderlined", false)
            };
        }

        protected Font GetFont(ContainerControl control) {
            // The family is kept as its name string from the FontFamily's Source, which
            // SetFont(control) turns back into a FontFamily.
            return new Font {
                Family = control.FontFamily_.Source,
                Size = control.FontSize_,
                IsBold = control.IsBold,
                IsItalics = control.IsItalics,
                IsUnderlined = control.IsUnderlined
            };
        }

        protected void SetFont(XmlNode node, Font font) {
            // All five font attributes are written on every save, even when they equal the
            // defaults GetFont(node) fills in.
            _xmlWriter.SetAttribute(node, "FontFamily", font.Family);
            _xmlWriter.SetAttribute(node, "FontSize", font.Size);
            _xmlWriter.SetAttribute(node, "IsBold", font.IsBold);
            _xmlWriter.SetAttribute(node, "IsItalics", font.IsItalics);
            _xmlWriter.SetAttribute(node, "IsUnderlined", font.IsUnderlined);
        }

        protected void SetFont(ContainerControl control, Font font) {
            // A new FontFamily is built from the saved name each time rather than kept from the
            // control that was read.
            control.FontFamily_ = new FontFamily(font.Family);
            control.FontSize_ = font.Size;
            control.IsBold = font.IsBold;
            control.IsItalics = font.IsItalics;
            control.IsUnderlined = font.IsUnderlined;
        }

        protected HorizontalAlignment GetHorizontalTextAlignment(XmlNode node) {
            // With no attribute the text sits left horizontally and, in GetVerticalTextAlignment,
            // centred vertically.
            return _xmlReader.GetAttribute(node, "HorizontalTextAlignment", HorizontalAlignment.Left);
        }

        protected HorizontalAlignment GetHorizontalTextAlignment(ContainerControl control) {
            return control.HorizontalTextAlignment;
        }

        protected void SetHorizontalTextAlignment(XmlNode node, HorizontalAlignment alignment) {
            // The enum value goes to the writer as it is, and the reader must turn the same text
            // form back into the enum, with Left as its fallback.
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
            // A missing attribute reads as Transparent, while the text and line colours default to
            // Black.
            return _xmlReader.GetAttribute(node, "BackgroundColor", Colors.Transparent);
        }

        protected Color GetBackgroundColor(ContainerControl control) {
            return control.BackgroundColor;
        }

        protected void SetBackgroundColor(XmlNode node, Color color) {
            // Unlike the control side, the XML always gets the attribute, even when it equals the
            // Transparent default.
            _xmlWriter.SetAttribute(node, "BackgroundColor", color);
        }

        /// <summary>
        /// A colour the new control already shows is not set again, so a theme's background that
        /// reads as Transparent (a combo box's gradient) is not painted over.
        /// </summary>
        protected void SetBackgroundColor(ContainerControl control, Color color) {
            // Example: a saved White on a control reporting Transparent is set; a saved
            // Transparent on that same control is skipped, so nothing is painted.
            if (control.BackgroundColor != color) {
                control.BackgroundColor = color;
            }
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

        protected bool GetIsRequired(XmlNode node) {
            return _xmlReader.GetAttribute(node, "IsRequired", false);
        }

        protected bool GetIsRequired(ContainerControl control) {
            return control.IsRequired;
        }

        protected void SetIsRequired(XmlNode node, bool isRequired) {
            _xmlWriter.SetAttribute(node, "IsRequired", isRequired);
        }

        protected void SetIsRequired(ContainerControl control, bool isRequired) {
            control.IsRequired = isRequired;
        }

        // GroupName: the radio group a radio button belongs to.
        protected string GetGroupName(XmlNode node) {
            return _xmlReader.GetAttribute(node, "GroupName", "");
        }

        protected string GetGroupName(ContainerControl control) {
            return control.GroupName;
        }

        protected void SetGroupName(XmlNode node, string groupName) {
            _xmlWriter.SetAttribute(node, "GroupName", groupName);
        }

        protected void SetGroupName(ContainerControl control, string groupName) {
            control.GroupName = groupName;
        }

        // Format: an edit box's input format.
        protected string GetFormat(XmlNode node) {
            return _xmlReader.GetAttribute(node, "Format", "");
        }

        protected string GetFormat(ContainerControl control) {
            return control.Format;
        }

        protected void SetFormat(XmlNode node, string format) {
            _xmlWriter.SetAttribute(node, "Format", format);
        }

        protected void SetFormat(ContainerControl control, string format) {
            control.Format = format;
        }

        // Items: a combo box's or list box's entries, held in one attribute as backtick triples.
        protected List<ListItemBase> GetItems(XmlNode node) {
            // The string is parsed by ListItemBase.StringToList and SetItems writes it with
            // ListItemBase.ListToString, so a change to one format needs the same change in the
            // other.
            return ListItemBase.StringToList<ListItemBase>(_xmlReader.GetAttribute(node, "Items", ""));
        }

        protected List<ListItemBase> GetItems(ContainerControl control) {
            // Both GetItems and SetItems use the control's ComboBoxItems property, whichever
            // subclass calls them.
            return control.ComboBoxItems;
        }

        protected void SetItems(XmlNode node, List<ListItemBase> items) {
            _xmlWriter.SetAttribute(node, "Items", ListItemBase.ListToString(items));
        }

        protected void SetItems(ContainerControl control, List<ListItemBase> items) {
            control.ComboBoxItems = items;
        }

        protected Color GetTextColor(XmlNode node) {
            return _xmlReader.GetAttribute(node, "TextColor", Colors.Black);
        }

        protected Color GetTextColor(ContainerControl control) {
            return control.TextColor;
        }

        protected void SetTextColor(XmlNode node, Color color) {
            _xmlWriter.SetAttribute(node, "TextColor", color);
        }

        protected void SetTextColor(ContainerControl control, Color color) {
            control.TextColor = color;
        }

        protected Color GetLineColor(XmlNode node) {
            return _xmlReader.GetAttribute(node, "LineColor", Colors.Black);
        }

        protected Color GetLineColor(ContainerControl control) {
            return control.LineColor;
        }

        protected void SetLineColor(XmlNode node, Color color) {
            _xmlWriter.SetAttribute(node, "LineColor", color);
        }

        protected void SetLineColor(ContainerControl control, Color color) {
            control.LineColor = color;
        }

        protected double GetLineThickness(XmlNode node) {
            // A missing thickness reads as 1.0, a missing style as Solid and a missing corner
            // radius as 0.
            return _xmlReader.GetAttribute(node, "LineThickness", 1.0);
        }

        protected double GetLineThickness(ContainerControl control) {
            return control.LineThickness;
        }

        protected void SetLineThickness(XmlNode node, double lineThickness) {
            _xmlWriter.SetAttribute(node, "LineThickness", lineThickness);
        }

        protected void SetLineThickness(ContainerControl control, double lineThickness) {
            control.LineThickness = lineThickness;
        }

        protected LineStyle.Types GetLineStyleType(XmlNode node) {
            return _xmlReader.GetAttribute(node, "LineStyleType", LineStyle.Types.Solid);
        }

        protected LineStyle.Types GetLineStyleType(ContainerControl control) {
            return control.LineStyleType;
        }

        protected void SetLineStyleType(XmlNode node, LineStyle.Types lineStyleType) {
            _xmlWriter.SetAttribute(node, "LineStyleType", lineStyleType);
        }

        protected void SetLineStyleType(ContainerControl control, LineStyle.Types lineStyleType) {
            control.LineStyleType = lineStyleType;
        }

        protected int GetCornerRadius(XmlNode node) {
            return _xmlReader.GetAttribute(node, "CornerRadius", 0);
        }

        protected int GetCornerRadius(ContainerControl control) {
            return control.CornerRadius;
        }

        protected void SetCornerRadius(XmlNode node, int cornerRadius) {
            _xmlWriter.SetAttribute(node, "CornerRadius", cornerRadius);
        }

        protected void SetCornerRadius(ContainerControl control, int cornerRadius) {
            control.CornerRadius = cornerRadius;
        }

        // The line is drawn across the box, so the position must be set before the slope.
        protected LineSlopes GetLineSlope(XmlNode node) {
            // Without the attribute the slope reads as Rising.
            return _xmlReader.GetAttribute(node, "LineSlope", LineSlopes.Rising);
        }

        protected LineSlopes GetLineSlope(ContainerControl control) {
            return control.LineSlope;
        }

        protected void SetLineSlope(XmlNode node, LineSlopes lineSlope) {
            _xmlWriter.SetAttribute(node, "LineSlope", lineSlope);
        }

        protected void SetLineSlope(ContainerControl control, LineSlopes lineSlope) {
            control.LineSlope = lineSlope;
        }

        protected MobileKeyboard GetMobileKeyboard(XmlNode node) {
            // Without the attribute the keyboard reads as MobileKeyboard.Default.
            return _xmlReader.GetAttribute(node, "MobileKeyboard", MobileKeyboard.Default);
        }

        protected MobileKeyboard GetMobileKeyboard(ContainerControl control) {
            return control.MobileKeyboard;
        }

        protected void SetMobileKeyboard(XmlNode node, MobileKeyboard mobileKeyboard) {
            _xmlWriter.SetAttribute(node, "MobileKeyboard", mobileKeyboard);
        }

        protected void SetMobileKeyboard(ContainerControl control, MobileKeyboard mobileKeyboard) {
            control.MobileKeyboard = mobileKeyboard;
        }

        protected string GetImagePath(XmlNode node) {
            // ImagePath holds the path as the control has it; ImageData holds the picture itself
            // for when that path no longer leads to a file.
            return _xmlReader.GetAttribute(node, "ImagePath", "");
        }

        protected string GetImagePath(ContainerControl control) {
            return control.ImagePath;
        }

        protected void SetImagePath(XmlNode node, string imagePath) {
            _xmlWriter.SetAttribute(node, "ImagePath", imagePath);
        }

        protected void SetImagePath(ContainerControl control, string imagePath) {
            // The path goes through the control's SetImagePath with false as the second argument,
            // both here and for the copy SetImageData writes.
            control.SetImagePath(imagePath, false);
        }

        // ImageData: the picture's file as base64, so the design keeps it when the file moves.
        protected string GetImageData(XmlNode node) {
            return _xmlReader.GetAttribute(node, "ImageData", "");
        }

        protected string GetImageData(ContainerControl control) {
            // The picture is read from ImagePath at each call, so the stored data is whatever the
            // file holds at that moment.
            return Conversion.FileToBase64(control.ImagePath);
        }

        protected void SetImageData(XmlNode node, string imageData) {
            _xmlWriter.SetAttribute(node, "ImageData", imageData);
        }

        /// <summary>
        /// Runs after SetImagePath. When the path's file is gone, the stored picture is written
        /// under its original file name to a folder named after its content, and shown from there.
        /// Same-named pictures of other designs keep their own files, and a copy already written
        /// is reused rather than overwritten.
        /// </summary>
        protected void SetImageData(ContainerControl control, string imageData) {
            // A file still at the path wins over the stored bytes even if they differ; with empty
            // data there is nothing to restore and the control keeps the missing path.
            if (File.Exists(control.ImagePath) || string.IsNullOrEmpty(imageData)) {
                return;
            }
            // Convert.FromBase64String throws FormatException on text that is not valid base64,
            // and nothing here catches it.
            byte[] bytes = System.Convert.FromBase64String(imageData);
            // BitConverter gives pairs such as "0A-FF-..." for the 32-byte SHA-256 digest;
            // dropping the dashes leaves 64 uppercase hex characters, so bytes 0x0A, 0xFF would
            // read "0AFF".
            string hash = System.BitConverter.ToString(SHA256.Create().ComputeHash(bytes)).Replace("-", "");
            // One folder per distinct picture content, under Images in the data directory.
            string folder = Path.Combine(Paths.GetDataDirectory(), "Images", hash);
            // Only the file name is kept: an ImagePath ending in logo.png becomes logo.png inside
            // the hash folder, and two different logo.png files land in different folders because
            // their hashes differ.
            string path = Path.Combine(folder, Path.GetFileName(control.ImagePath));
            if (!File.Exists(path)) {
                // CreateDirectory does nothing when the folder already exists, so a second picture
                // of the same content under another name shares the folder.
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(path, bytes);
            }
            control.SetImagePath(path, false);
        }
    }
}
