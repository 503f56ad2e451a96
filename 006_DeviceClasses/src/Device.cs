using System;

namespace DeviceClasses
{
    /// <summary>
    /// This is the base class of all communication device classes.
    /// </summary>
    public abstract class Device
    {
        /// <summary>
        /// Open the device communication channel.
        /// </summary>
        public abstract void Open();

        /// <summary>
        /// Closes the device communication channel.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// Tells wether the communication channel is given (opened).
        /// </summary>
        public abstract bool IsOpen { get; }

        /// <summary>
        /// Read the full path before the device name which can be used to identify the device when opening the device in a following run.
        /// </summary>
        public abstract string DevicePath { get; }

        /// <summary>
        /// Name of this device.
        /// </summary>
        public abstract string DeviceName { get; }

        /// <summary>
        /// Manufacturer of this device.
        /// </summary>
        public abstract string Manufacturer { get; }

        /// <summary>
        /// Serial number of this device. May be set from EEPROM or created from file names, may be blank, too. Shall be used as last part of a User Friendly Name.
        /// </summary>
        public abstract string SerialNumber { get; }

        public override string ToString()
        {
            // The serial number is only appended when it is not empty, and this string also
            // decides equality.
            return DeviceName + (SerialNumber != "" ? " (s/n: " + SerialNumber + ")" : "");
        }


        /// <summary>
        /// Used to speed up conditions concerning several different available devices.
        /// </summary>
        /// <param name="obj1">First object to compare.</param>
        /// <param name="obj2">Second object to compare.</param>
        /// <returns>Whether both are of the same devices.</returns>
        public static bool operator ==(Device obj1, Device obj2)
        {
            if (object.ReferenceEquals(obj1, obj2))
            {
                return true;
            }
            // When obj1 is null and obj2 is not, the result is false without calling Equals.
            if (((object)obj1 == null))
            {
                return false;
            }
            return obj1.Equals(obj2);
        }

        public static bool operator !=(Device obj1, Device obj2)
        {
            if (object.ReferenceEquals(obj1, obj2))
            {
                return false;
            }
            if (((object)obj1 == null))
            {
                return true;
            }
            return !obj1.Equals(obj2);

        }

        public override bool Equals(object obj)
        {
            Device d = obj as Device;
            if ((object)d == null) return false;
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            // Two different instances count as equal when their DeviceName and SerialNumber text
            // match.
            return d.ToString()==this.ToString();
        }

        public override int GetHashCode()
        {
            // The hash is taken from the same text that Equals compares, so equal devices hash alike.
            return ToString().GetHashCode();
        }
    }
}
