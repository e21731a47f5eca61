/*
 * Holds a list of visibility expression strings and nothing else.
 */
namespace Telranor.Forms.KeyValuePairViewer {
    using System.Collections.Generic;

    public class KeyValuePairInfo {
        public List<string> VisibilityExpressions { get; set; }
    }
}
