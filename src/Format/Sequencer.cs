namespace Telranor.Forms.Format {

    /// <summary>
    /// One template's named counter; the first value it hands out is 1.
    /// </summary>
    public class Sequencer {
        private readonly XmlRepository _repository;
        private readonly string _templateGuid;
        private readonly string _name;

        public Sequencer(XmlRepository repository, string templateGuid, string name) {
            _repository = repository;
            _templateGuid = templateGuid;
            _name = name;
        }

        // The value the next fill gets, written nowhere.
        public int Peek() {
            return _repository.GetValue(_templateGuid, _name) + 1;
        }

        // Hands out the next value and keeps it.
        public int Next() {
            int value = Peek();
            _repository.SetValue(_templateGuid, _name, value);
            return value;
        }
    }

    public class SequencerFactory {
        private readonly XmlRepository _repository;

        public SequencerFactory(XmlRepository repository) {
            _repository = repository;
        }

        public Sequencer Create(string templateGuid, string name) {
            return new Sequencer(_repository, templateGuid, name);
        }
    }
}
