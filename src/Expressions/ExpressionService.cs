namespace Telranor.Forms.Expressions {
    using System.Collections.Generic;

    /// <summary>
    /// Holds the form's key values, the names and values that expressions refer to.
    /// </summary>
    public class ExpressionService {
        public ExpressionService(Dictionary<string, string> keyValues) {
            KeyValues = keyValues ?? new Dictionary<string, string>();
        }

        public Dictionary<string, string> KeyValues { get; set; }
    }
}
