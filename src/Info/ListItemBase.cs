namespace Telranor.Forms.Info {
    using System.Collections.Generic;

    /// <summary>
    /// A list entry stored as three backtick-separated fields: text, visibility expression and
    /// selected expression.
    /// </summary>
    public class ListItemBase {
        public string XmlElementName { get; set; }
        public string Text { get; set; }
        public string VisibilityExpression { get; set; }
        public string SelectedExpression { get; set; }

        // Convert a string with items separated by backticks into a List.
        public static List<T> StringToList<T>(string backtickSeparated) where T : ListItemBase, new() {
            var output = new List<T>();

            var strings = Conversion.StringToList(backtickSeparated, "`");

            // Group by three items which are the text, visibility expression, and
            // selected expression. Not looping by obj count but rather by the fixed
            // number of items per obj so we can ensure we don't access an index
            // outside the string array if there's uneven counts in the string.
            for (int i = 0; i + 2 < strings.Count; i += 3) {
                var item = new T {
                    Text = strings[i],
                    VisibilityExpression = strings[i + 1],
                    SelectedExpression = strings[i + 2]
                };

                output.Add(item);
            }

            return output;
        }

        // For saving back to design.xml format. Keep our private details here instead of exposing
        // to the world or requiring the callers to know.
        public static string ListToString<T>(List<T> items) where T : ListItemBase {
            // Writes three fields per item in the order StringToList reads them. Changing the
            // order breaks the round trip.
            var output = new List<string>();

            foreach (var item in items) {
                output.Add(item.Text);
                output.Add(item.VisibilityExpression);
                output.Add(item.SelectedExpression);
            }

            return Conversion.ListToString(output, "`");
        }
    }
}
