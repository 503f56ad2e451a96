using System.IO.Ports;

namespace DeviceClasses
{
    /// <summary>
    /// Interface to send and receive text messages over USB, LAN or RS232
    /// </summary>
    public interface ITextInterface
    {
        /// <summary>
        /// The terminator is appended when writing and marks where ReadLine stops.
        /// </summary>
        string LineTerminator { get; set; }
        string ReadLine();
        void WriteLine(string text);
    }
}
