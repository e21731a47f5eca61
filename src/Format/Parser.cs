namespace Telranor.Forms.Format {
    using System;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;

    /// <summary>
    /// Fills a field format: an optional trigger prefix such as [OnSave], then text with the tokens
    /// {date:FORMAT}, {user}, {computer} and {seq:NAME} or {seq:NAME:DIGITS}.
    /// </summary>
    public class Parser {
        private static readonly Regex TriggerPattern = new Regex(@"^\[([A-Za-z]+)\]");
        private static readonly Regex TokenPattern = new Regex(@"\{([^{}]*)\}");

        private readonly SequencerFactory _sequencerFactory;
        private readonly IClock _clock;
        private readonly IPcInfo _pcInfo;
        private readonly string _templateGuid;

        public Parser(SequencerFactory sequencerFactory, IClock clock, IPcInfo pcInfo, string templateGuid) {
            _sequencerFactory = sequencerFactory;
            _clock = clock;
            _pcInfo = pcInfo;
            _templateGuid = templateGuid;
        }

        public PopulateTrigger ParsePopulateTrigger(string format) {
            Match match = TriggerPattern.Match(format);
            if (!match.Success)
                return PopulateTrigger.OnLoad;
            if (Enum.TryParse(match.Groups[1].Value, out PopulateTrigger trigger))
                return trigger;
            throw new FormatException($"Unknown trigger '{match.Value}' in format '{format}'.");
        }

        // A fill (advanceSequences true) moves each sequence on and saves it; a preview only shows
        // the values the next fill would get.
        public Task<string> Parse(string format, bool advanceSequences) {
            // Checks the trigger too, so that a preview reports a misspelt one.
            ParsePopulateTrigger(format);
            string text = TriggerPattern.Replace(format, string.Empty);
            return Task.FromResult(TokenPattern.Replace(text, match => Evaluate(match.Groups[1].Value, advanceSequences)));
        }

        private string Evaluate(string token, bool advanceSequences) {
            // The argument is everything after the first colon, so a date format may hold colons.
            int colon = token.IndexOf(':');
            string name = colon < 0 ? token : token.Substring(0, colon);
            string argument = colon < 0 ? string.Empty : token.Substring(colon + 1);
            switch (name) {
                case "date":
                    return _clock.Now.ToString(argument);
                case "user":
                    return _pcInfo.UserName;
                case "computer":
                    return _pcInfo.ComputerName;
                case "seq":
                    string[] parts = argument.Split(':');
                    Sequencer sequencer = _sequencerFactory.Create(_templateGuid, parts[0]);
                    int value = advanceSequences ? sequencer.Next() : sequencer.Peek();
                    return parts.Length > 1 ? value.ToString("D" + int.Parse(parts[1])) : value.ToString();
                default:
                    throw new FormatException($"Unknown token '{{{token}}}' in a field format.");
            }
        }
    }
}
