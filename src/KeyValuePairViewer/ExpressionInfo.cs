/*
 * Holds one control's visibility and selection expressions, keyed by its control name.
 */
namespace Telranor.Forms.KeyValuePairViewer {
    public class ExpressionInfo {
        public string ControlName { get; set; }
        public string VisibilityExpression { get; set; }
        public string SelectionExpression { get; set; }
    }
}
