namespace Telranor.Forms.Format {
    using System;

    /// <summary>
    /// The user and computer names a format's tokens show; tests pass fixed ones.
    /// </summary>
    public interface IPcInfo {
        string UserName { get; }
        string ComputerName { get; }
    }

    public class PcInfo : IPcInfo {
        public string UserName => Environment.UserName;
        public string ComputerName => Environment.MachineName;
    }
}
