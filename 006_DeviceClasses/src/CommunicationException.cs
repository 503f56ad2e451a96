using System;

namespace DeviceClasses
{
    /// <summary>
    /// Thrown when a device does not answer, or answers with a reply that breaks its protocol.
    /// </summary>
    public class CommunicationException : Exception
    {
        public CommunicationException(string message) : base(message) { }
    }
}
