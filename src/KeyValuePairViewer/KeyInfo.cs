/*
 * Pairs a key name with the control name, or the comma-joined names, that use it.
 */
namespace Telranor.Forms.KeyValuePairViewer {
    public class KeyInfo {
        public string KeyName { get; set; }
        public string ControlName { get; set; }
        public string ControlNames { get; set; }
    }
}
