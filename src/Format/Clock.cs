namespace Telranor.Forms.Format {
    using System;

    /// <summary>
    /// The time a format's date token shows; tests pass a fixed one.
    /// </summary>
    public interface IClock {
        DateTime Now { get; }
    }

    public class SystemClock : IClock {
        public DateTime Now => DateTime.Now;
    }
}
