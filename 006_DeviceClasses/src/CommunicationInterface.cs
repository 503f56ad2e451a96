using System;
using System.Text;

namespace DeviceClasses
{
    /// <summary>
    /// Base class of all communication interfaces used by the device communication classes.
    /// </summary>
    public abstract class CommunicationInterface
    {
        /// <summary>
        /// Opens the device for IO operations.
        /// </summary>
        public abstract void Open();

        /// <summary>
        /// Closes the device.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Determines whether the device is opened for IO operation.
        /// </summary>
        public abstract bool IsOpen { get; }

        /// <summary>
        /// String used to access the device.
        /// </summary>
        public abstract string DevicePath { get; }

        /// <summary>
        /// Sends count data bytes from buffer.
        /// </summary>
        /// <param name="buffer">Array containing the bytes to send.</param>
        /// <param name="count">Number of bytes to send.</param>
        public abstract void Write(byte[] buffer, int count);

        /// <summary>
        /// Receive count bytes from the device and copy them to buffer. 
        /// </summary>
        /// <param name="buffer">Array receiving the bytes.</param>
        /// <param name="count">Number of bytes to receive.</param>
        /// <returns>Number of bytes really received.</returns>
        public abstract int Read(byte[] buffer, int count);

        /// <summary>
        /// Sets or gets the characters used for new line transmission.
        /// This is sent when using WriteLine and recognized when using ReadLine to detect end of a line.
        /// </summary>
        public virtual string NewLine
        {
            get { return newLine; }
            set { newLine = value; }
        }

        /// <summary>
        /// Sends a single byte.
        /// </summary>
        /// <param name="value"></param>
        public virtual void Write(byte value) { Write(new byte[] { value }, 1); }

        /// <summary>
        /// Waits until  byte is received and returns it.
        /// </summary>
        /// <returns></returns>
        public virtual byte ReadByte()
        {
            byte[] a = new byte[1];
            Read(a, 1);
            return a[0];
        }

        /// <summary>
        /// Sends a string followed by a separator string.
        /// </summary>
        /// <param name="text">Text to send.</param>
        public virtual void WriteLine(string text)
        {
            // Text is sent as ASCII, so characters outside ASCII go out as '?'.
            byte[] txt = Encoding.ASCII.GetBytes(text + newLine);
            Write(txt, txt.Length);
        }

        /// <summary>
        /// Waits until the separator string NewLine is received and returns the string before it.
        /// </summary>
        /// <returns></returns>
        public virtual string ReadLine()
        {
            // An empty terminator would never end a line, so it is refused. The default value is
            // empty, so NewLine must be set first.
            if (string.IsNullOrEmpty(newLine)) throw new InvalidOperationException("No line terminator.");
            StringBuilder sb = new StringBuilder();
            byte[] one = new byte[1];
            while (true)
            {
                // A read that brings no byte (the interface's timeout) ends the line with an error.
                if (Read(one, 1) == 0) throw new CommunicationException("No reply from device.");
                // For "\r\n" the line ends only on an LF directly after a CR. Any other terminator
                // ends on its first character alone, so further characters of it are not consumed.
                if (newLine == "\r\n")
                {
                    if (one[0] == '\n' && sb.Length > 0 && sb[sb.Length - 1] == '\r')
                    {
                        --sb.Length;
                        return sb.ToString();
                    }
                }
                else if (one[0] == this.newLine[0])
                    return sb.ToString();
                // Each byte is mapped directly to one char, with no decoding.
                sb.Append((char)one[0]);
            }
        }

        protected CommunicationInterface() { }

        protected string newLine = "";
    }
}
