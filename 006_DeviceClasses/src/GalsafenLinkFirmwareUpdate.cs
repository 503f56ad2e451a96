using System;
using System.Collections.Generic;
using System.Threading;

namespace DeviceClasses
{
    /// <summary>
    /// A GalsafenLink spectrometer restarted into its bootloader (command 0xFF), which is the STM32
    /// system bootloader: a USB DFU 1.1 device (VID 0x0483, PID 0xDF11) with the DfuSe extensions for
    /// setting the address pointer and erasing, reached through WinUSB control transfers.
    /// </summary>
    public class GalsafenLinkFirmwareUpdate : Device
    {
        /// <summary>
        /// Finds the devices whose bootloader is active.
        /// </summary>
        public static GalsafenLinkFirmwareUpdate[] FindDevices()
        {
            var list = new List<GalsafenLinkFirmwareUpdate>();
            foreach (string path in WinUsbInterface.FindInterfaces())
            {
                WinUsbInterface.GetVidPidFromDevicePath(path, out int vid, out int pid);
                if (vid == 0x0483 && pid == 0xDF11)
                {
                    var dev = new GalsafenLinkFirmwareUpdate(path);
                    if (dev.usb.IsAvailable) list.Add(dev);
                }
            }
            return list.ToArray();
        }

        // DFU class requests (USB DFU 1.1, table 3.2)
        const byte DFU_DNLOAD = 1, DFU_UPLOAD = 2, DFU_GETSTATUS = 3, DFU_CLRSTATUS = 4, DFU_ABORT = 6;
        // DFU states (USB DFU 1.1, section 6.1.2)
        const byte dfuDNBUSY = 4, dfuERROR = 10;
        // DfuSe commands, sent as a download to block 0
        const byte SetAddressPointer = 0x21, Erase = 0x41;
        /// <summary>
        /// Bytes per download or upload block.
        /// </summary>
        const int TransferSize = 2048;

        private WinUsbInterface usb;
        private uint applicationAddress = 0x08000000;
        private byte lastStatus;

        public GalsafenLinkFirmwareUpdate(string devicePath)
        {
            usb = new WinUsbInterface(devicePath);
        }

        public override void Open()
        {
            usb.Open();
            try
            {
                // A bootloader left in an error state, or in the middle of a transfer, starts over.
                if (getStatus(out _) == dfuERROR) request(DFU_CLRSTATUS, 0, new byte[0]);
                request(DFU_ABORT, 0, new byte[0]);
            }
            catch
            {
                usb.Close();
                throw;
            }
        }

        public override void Close() => usb.Close();
        public override bool IsOpen => usb.IsOpen;
        public override string DevicePath => usb.DevicePath;
        public override string DeviceName => usb.Product;
        public override string Manufacturer => usb.Manufacturer;
        public override string SerialNumber => usb.SerialNumber;

        /// <summary>
        /// Bootloader version, the device release number (bcdDevice) in hex.
        /// </summary>
        public string SoftwareVersion => usb.DeviceRelease.ToString("X4");

        /// <summary>
        /// Erases the whole flash memory.
        /// </summary>
        public void MassErase()
        {
            request(DFU_DNLOAD, 0, new byte[] { Erase });
            waitWhileBusy();
            request(DFU_ABORT, 0, new byte[0]);
        }

        /// <summary>
        /// Writes the firmware image to flash memory starting at address.
        /// </summary>
        public void WriteFirmware(uint address, byte[] firmware)
        {
            setAddressPointer(address);
            for (int block = 0; block * TransferSize < firmware.Length; block++)
            {
                int n = Math.Min(TransferSize, firmware.Length - block * TransferSize);
                byte[] chunk = new byte[n];
                Array.Copy(firmware, block * TransferSize, chunk, 0, n);
                // Blocks 2 and up hold data for address pointer + (block - 2) * TransferSize.
                request(DFU_DNLOAD, (ushort)(block + 2), chunk);
                waitWhileBusy();
            }
            request(DFU_ABORT, 0, new byte[0]);
            applicationAddress = address;
        }

        /// <summary>
        /// Reads length bytes of flash memory starting at address.
        /// </summary>
        public byte[] ReadFirmware(uint address, int length)
        {
            setAddressPointer(address);
            request(DFU_ABORT, 0, new byte[0]);
            byte[] data = new byte[length];
            for (int block = 0; block * TransferSize < length; block++)
            {
                byte[] chunk = new byte[TransferSize];
                usb.ControlTransfer(0xA1, DFU_UPLOAD, (ushort)(block + 2), 0, TransferSize, ref chunk);
                Array.Copy(chunk, 0, data, block * TransferSize, Math.Min(TransferSize, length - block * TransferSize));
            }
            request(DFU_ABORT, 0, new byte[0]);
            return data;
        }

        /// <summary>
        /// Leaves the bootloader and starts the firmware last written.
        /// </summary>
        public void JumpToApplication()
        {
            setAddressPointer(applicationAddress);
            // A download of length zero makes the bootloader leave DFU mode at the address pointer;
            // the device then detaches, so the status request that triggers it may fail.
            request(DFU_DNLOAD, 0, new byte[0]);
            try { getStatus(out _); } catch (CommunicationException) { }
        }

        private void setAddressPointer(uint address)
        {
            request(DFU_DNLOAD, 0, new byte[] { SetAddressPointer, (byte)address, (byte)(address >> 8), (byte)(address >> 16), (byte)(address >> 24) });
            waitWhileBusy();
        }

        private void request(byte bRequest, ushort wValue, byte[] data)
        {
            usb.ControlTransfer(0x21, bRequest, wValue, 0, (ushort)data.Length, ref data);
        }

        /// <returns>The DFU state.</returns>
        private byte getStatus(out int pollTimeout)
        {
            byte[] st = new byte[6];
            usb.ControlTransfer(0xA1, DFU_GETSTATUS, 0, 0, 6, ref st);
            pollTimeout = st[1] | st[2] << 8 | st[3] << 16;
            lastStatus = st[0];
            return st[4];
        }

        /// <summary>
        /// Lets the bootloader carry out the last download and waits until it is done.
        /// </summary>
        private void waitWhileBusy()
        {
            byte state;
            while ((state = getStatus(out int pollTimeout)) == dfuDNBUSY)
                Thread.Sleep(pollTimeout);
            if (state == dfuERROR)
                throw new CommunicationException($"Bootloader reports error 0x{lastStatus:X2}.");
        }
    }
}
