namespace Telranor.Forms.Info {

    /// <summary>
    /// Values a new form starts with, and that a design or data file without them reads as.
    /// </summary>
    public static class Defaults {
        public const string FORM_NAME = "Untitled";
        public const int TEMPLATE_REVISION = 1;
    }
}
