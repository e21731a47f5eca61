namespace Telranor.Forms.Info {
    using System.Collections.Generic;

    /// <summary>
    /// A page's size and the controls on it, with tops relative to the page.
    /// </summary>
    public class Page {
        public double Width { get; set; }
        public double Height { get; set; }
        public List<Control> Controls { get; set; }

        public void ReadFromControl(PageControl page) {
            Width = page.Width;
            Height = page.Height;
        }
    }
}
