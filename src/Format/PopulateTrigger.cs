namespace Telranor.Forms.Format {

    /// <summary>
    /// When a formatted field is filled. A format names it in a prefix such as [OnSave]; one with
    /// no prefix is filled OnLoad.
    /// </summary>
    public enum PopulateTrigger {
        OnLoad,
        OnSave
    }
}
