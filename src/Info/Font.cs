namespace Telranor.Forms.Info {

    /// <summary>
    /// A control's font as plain values, so it also survives the JSON of copy and paste.
    /// </summary>
    public class Font {
        public string Family { get; set; }
        public double Size { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalics { get; set; }
        public bool IsUnderlined { get; set; }
    }
}
