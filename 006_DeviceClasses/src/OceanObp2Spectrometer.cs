/*
 * Drives a USB spectrometer over a binary message protocol. FindDevices enumerates WinUSB
 * interfaces and builds one object per matching vendor id; the constructor sets the pixel count
 * and exposure limits from the product id, and Open reads the integration time, wavelength
 * polynomial and saturation level from the device. Acquisition runs on a background task that
 * calls TakeSpectrum in a loop and pushes results into spdQueue; numSpectraRemaining, shared under
 * the spdQueue lock, tells GetStatus whether a run is active and lets CancelExposure stop it.
 * Every exchange with the device goes through SendReceiveMessage under lock(port), which builds a
 * 64-byte-based request and parses the reply header. An error on the task is stored and rethrown
 * by the next GetStatus call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceClasses
{
    public partial class OceanObp2Spectrometer : ClassicArraySpectrometer, ICalibrationSpectra
    {
        private CommunicationInterface port;
        private DeviceType devType;
        private string deviceName;
        private string manufacturer;
        private string serialNumber;
        private Exception exposureTaskException = null;
        private CancellationTokenSource cts = null;

        private int triggerMode;
        private bool lampEnable;

        private bool skipExceptions = false;

        /// <summary>
        /// Interface GUID passed to WinUsbInterface.FindInterfaces to list candidate device paths.
        /// </summary>
        private static Guid DeviceInterfaceGuid = new Guid("{DBBAD306-1786-4f2e-A8AB-340D45F0653F}");

        /// <summary>
        /// Returns an empty array when nothing matches; each match gets a new object, and the
        /// constructor reads the USB descriptors through a new WinUsbInterface.
        /// </summary>
        public static OceanObp2Spectrometer[] FindDevices()
        {
            List<OceanObp2Spectrometer> specList = new List<OceanObp2Spectrometer>();

            string[] specGuids = WinUsbInterface.FindInterfaces(DeviceInterfaceGuid);
            foreach (string p in specGuids)
            {
                // Only the vendor id is checked here; the constructor reads the PID from its own
                // port to choose the model.
                WinUsbInterface.GetVidPidFromDevicePath(p, out int vid, out int pid);
                if (vid == 0x2457)
                {
                    OceanObp2Spectrometer s = new OceanObp2Spectrometer(p);
                    specList.Add(s);
                }
            }

            return specList.ToArray();
        }

        /// <summary>
        /// Written little-endian into header bytes 2-3, so 0x2000 becomes 0x00, 0x20.
        /// </summary>
        private int protocolVersion = 0x2000;
        /// <summary>
        /// Seconds per device integration-time unit: 1 µs by default, 10 µs for OceanST, so 0.01 s
        /// is sent as 10000 units or 1000 units respectively.
        /// </summary>
        private float exposureTimeBase = 0.000001f;
        /// <summary>
        /// Receives the 64-byte reply header; it is shared by all calls, so it is only touched
        /// inside lock(port).
        /// </summary>
        private byte[] inBytes = new byte[64];
        /// <summary>
        /// Flags and error number of the most recent reply header, kept after each
        /// SendReceiveMessage call.
        /// </summary>
        private int lastErrorNumber = -1;
        private int lastFlags = -1;

        /// <summary>
        /// Generic limits are set first and then overwritten by the model switch below; pixelCount
        /// decides the buffer sizes that Open creates.
        /// </summary>
        public OceanObp2Spectrometer(string devicePath)
            : base()
        {
            minExposureTime = 0.000001f;
            maxExposureTime = 64;
            maxAveraging = 65535;
            port = new WinUsbInterface(devicePath);

            manufacturer = (port as WinUsbInterface).Manufacturer;
            deviceName = (port as WinUsbInterface).Product;
            serialNumber = (port as WinUsbInterface).SerialNumber;
            // A PID not in devPID gives -1, which lands in the default branch as
            // DeviceType.Unknown.
            devType = (DeviceType)Array.IndexOf<int>(devPID, (port as WinUsbInterface).PID);
            switch (devType)
            {
                case DeviceType.OceanSR2:
                    minExposureTime = 0.000001f;
                    maxExposureTime = 2;
                    pixelCount = 2110;
                    break;
                case DeviceType.OceanSR4:
                    minExposureTime = 0.0038f;
                    maxExposureTime = 10;
                    pixelCount = 3648;
                    break;
                case DeviceType.OceanSR6:
                    minExposureTime = 0.0072f;
                    maxExposureTime = 5;
                    pixelCount = 2048;
                    break;
                case DeviceType.OceanHR2:
                    minExposureTime = 0.000001f;
                    maxExposureTime = 2;
                    pixelCount = 2110;
                    break;
                case DeviceType.OceanHR4:
                    minExposureTime = 0.0038f;
                    maxExposureTime = 10;
                    pixelCount = 3648;
                    break;
                case DeviceType.OceanST:
                    minExposureTime = 0.00156f;
                    maxExposureTime = 6;
                    pixelCount = 1516;
                    exposureTimeBase = 0.00001f;
                    break;
                // Unknown models get 100 pixels and a 1 µs to 10 s exposure range.
                default:
                    minExposureTime = 0.000001f;
                    maxExposureTime = 10;
                    pixelCount = 100;
                    break;
            }
        }

        /// <summary>
        /// Create OceanObp2Spectrometer with given baud rate
        /// </summary>
        /// <param name="devicePath">Device path</param>
        /// <param name="baudRate">Baud rate</param>
        public OceanObp2Spectrometer(string devicePath, int baudRate)
            : this(devicePath)
        {
            if (port is FtdiDllInterface)
            {
                (port as FtdiDllInterface).BaudRate = baudRate;
            }
        }


        /// <summary>
        /// The port is opened first and every later read needs it; if any step fails the port is
        /// closed again and the exception rethrown, so a failed Open leaves the device closed.
        /// </summary>
        public override void Open()
        {
            lock (port)
            {
                port.Open();
            }
            try
            {
                (port as WinUsbInterface).Timeout = 1000;

                // Device units times exposureTimeBase gives seconds, e.g. 10000 × 0.000001 = 0.01
                // s.
                exposureTime = ReadInt(MessageTypes.GetIntegrationTime) * exposureTimeBase;
                averaging = 1;
                ReadInt(MessageTypes.GetTriggerMode);
                float[] WaveCoeffs = ReadFloatArray(MessageTypes.GetWavelengthCoeff);

                // Exactly five coefficients are required; coefficient 0 is not used in the
                // polynomial below.
                if (WaveCoeffs.Length != 5)
                    throw new Exception("Unexpected number of wavelength coefficients.");

                wavelengths = new float[pixelCount];
                for (int i = 0; i < pixelCount; i++)
                {
                    // Horner form of c1 + c2·i + c3·i² + c4·i³; with c1 = 200, c2 = 0.5 and the
                    // rest 0, pixel 10 gets 205.
                    wavelengths[i] = WaveCoeffs[1] + (WaveCoeffs[2] + (WaveCoeffs[3] + WaveCoeffs[4] * i) * i) * i;
                }

                float[] nlCoeffs = ReadFloatArray(MessageTypes.GetNonlinearityCoeff);

                // A 2-byte reply is read unsigned by ReadInt, so 65535 stays 65535.
                saturationLevel = ReadInt(MessageTypes.GetAutonullMaximumAdcCount);

                // Filled by TakeSpectrumRaw; its length must match the pixelCount used when
                // parsing spectra.
                rawspecbuffer = new int[pixelCount];

                lock (spdQueue)
                    spdQueue.Clear();
                // Clears any run state and sends the integration time to the device if it differs
                // from exposureTimeInDevice.
                CancelExposure();
            }
            catch
            {
                lock (port)
                {
                    port.Close();
                }
                throw;
            }

        }

        /// <summary>
        /// Errors from cancelling are swallowed so that the port is always closed.
        /// </summary>
        public override void Close()
        {
            try
            {
                CancelExposure();
            }
            catch (Exception) { }

            lock (port)
            {
                port.Close();
            }
        }

        public override bool IsOpen { get { return port.IsOpen; } }
        public override string DevicePath { get { return port.DevicePath; } }

        public override string DeviceName => deviceName;
        public override string Manufacturer => manufacturer;
        public override string SerialNumber => serialNumber;

        /// <summary>
        /// A fixed -300 is returned; no temperature is read from the device.
        /// </summary>
        public override float ActualTemperature => -300;

        /// <summary>
        /// Each read of this property sends two requests to the device, so the port must be open.
        /// </summary>
        public override DeviceSettingsItem[] DeviceSettings
        {
            get
            {
                var dsl = new List<DeviceSettingsItem>();
                dsl.Add(new DeviceSettingsItem("Main Serial Number", ReadString(MessageTypes.GetMainSerialNumber)));
                dsl.Add(new DeviceSettingsItem("Trigger mode", ReadInt(MessageTypes.GetTriggerMode).ToString()));
                return dsl.ToArray();
            }
        }



        #region Exposure Control

        /// <summary>
        /// Only a changed value is sent, rounded to whole units by Convert.ToInt32 (0.0100004 s / 1
        /// µs gives 10000); skipNextSpectrum is then set.
        /// </summary>
        protected override void UpdateExposureTimeInDevice()
        {
            if (exposureTime != exposureTimeInDevice)
            {
                WriteInt(MessageTypes.SetIntegrationTime, Convert.ToInt32(exposureTime / exposureTimeBase));
                exposureTimeInDevice = exposureTime;
                skipNextSpectrum = true;
            }
        }

        /// <summary>
        /// NumSpectra of -1 makes the task run until cancelled, keeping only the newest spectrum.
        /// </summary>
        public override void StartExposure(int NumSpectra)
        {
            CancelExposure();

            ExposureType = ExposureTypes.Normal;
            startExposureContinued(NumSpectra);
        }




        public virtual void TakeDarkSpectrum()
        {
            // A running acquisition is cancelled first, as in StartExposure, so that the type of a
            // spectrum already in progress is never changed.
            CancelExposure();
            ExposureType = ExposureTypes.DarkSpectrum;
            // Because CancelExposure sets the count to 0, the status is Idle unless the port is
            // closed or GetStatus rethrows a stored task error.
            if (GetStatus(out int available) == SpectrStatus.Idle)
            {
                startExposureContinued(1);
            }
        }

        public virtual void TakeReferenceSpectrum()
        {
            CancelExposure();
            ExposureType = ExposureTypes.ReferenceSpectrum;
            if (GetStatus(out int available) == SpectrStatus.Idle)
            {
                startExposureContinued(1);
            }
        }

        /// <summary>
        /// The queue and count are reset under the same lock that GetStatus uses, so a status query
        /// never sees the old queue with the new count.
        /// </summary>
        private void startExposureContinued(int NumSpectra)
        {
            lock (spdQueue)
            {
                spdQueue.Clear();
                numSpectraRemaining = NumSpectra;
            }
            UpdateExposureTimeInDevice();

            // The task keeps its own source: an earlier task that is still ending neither reads nor
            // clears the source of this run.
            CancellationTokenSource taskCts = cts = new CancellationTokenSource();
            // The loop runs on the thread pool and shares numSpectraRemaining and spdQueue with
            // the caller's thread.
            Task.Run(() =>
            {
                // The loop ends when the count reaches 0, when this run is cancelled, or after an
                // error sets the count to 0.
                while (numSpectraRemaining != 0 && !taskCts.IsCancellationRequested)
                {
                    try
                    {
                        SpectrumData spec = TakeSpectrum(taskCts.Token);
                        // A null spectrum ends the loop.
                        if (spec is null) break;

                        lock (spdQueue)
                        {
                            // In infinite mode the queue is emptied before each add, so it holds
                            // only the latest spectrum.
                            if (numSpectraRemaining == -1) //Infinite
                            {
                                spdQueue.Clear();
                            }
                            spdQueue.Enqueue(spec);
                            if (numSpectraRemaining > 0)
                                numSpectraRemaining--;
                        }
                        // An exposure time changed during a run is sent between two spectra.
                        UpdateExposureTimeInDevice();
                    }
                    catch (Exception e_internal)
                    {
                        // The error is kept for GetStatus to rethrow, and a count of 0 makes the
                        // status Idle.
                        exposureTaskException = e_internal;
                        numSpectraRemaining = 0;
                    }
                }
                // cts is cleared only if it still holds this run's source, so a newer run's source
                // is left alone.
                Interlocked.CompareExchange(ref cts, null, taskCts);
            }
            );

        }

        /// <summary>
        /// Holds the port lock for the whole request so no other message can interleave with the
        /// long spectrum reply.
        /// </summary>
        protected override void TakeSpectrumRaw()
        {
            lock (port)
            {
                (port as WinUsbInterface).Timeout = (uint)(exposureTimeInDevice * 1000) + 1000;// the device timeout should be at least as long as the longest exposure time
                // Timeout in ms is the exposure plus one second, e.g. a 2 s exposure gives 3000.
                byte[] res = ReadData(MessageTypes.GetSpectrum);
                // The reply has a 32-byte header followed by 2 bytes per pixel, e.g. 2110 pixels
                // give 4252 bytes.
                if (res.Length != pixelCount * 2 + 32)
                    throw new Exception("Unexpected length of spectrum.");

                for (int i = 0; i < pixelCount; i++)
                {
                    // Each pixel is little-endian 16-bit: bytes 0x34, 0x12 give 0x1234 = 4660.
                    rawspecbuffer[i] = res[i * 2 + 32] + res[i * 2 + 33] * 256;
                }
            }
        }


        /// <summary>
        /// Cancelling only signals the token; a spectrum already being read is not interrupted.
        /// </summary>
        public override void CancelExposure()
        {
            cts?.Cancel();
            // Taking and releasing the port lock waits for any exchange in progress to finish
            // before the integration time is written.
            lock (port)
            {
            }
            numSpectraRemaining = 0;
            UpdateExposureTimeInDevice();
        }

        /// <summary>
        /// A stored task error is thrown once and then cleared, so the next call reports status
        /// normally.
        /// </summary>
        public override SpectrStatus GetStatus(out int AvailableSpectra)
        {
            if (exposureTaskException != null)
            {
                Exception _e = exposureTaskException;
                exposureTaskException = null;
                throw _e;
            }
            if (IsOpen == false)
            {
                AvailableSpectra = 0;
                return SpectrStatus.NotConnected;
            }
            lock (spdQueue)
            {
                AvailableSpectra = spdQueue.Count;
                // Idle depends only on the count, not on whether the task has already exited.
                if (numSpectraRemaining == 0) return SpectrStatus.Idle;
                return SpectrStatus.TakingSpectrum;
            }
        }

        #endregion

        #region Custom messages

        private int TriggerMode
        {
            set { triggerMode = value; }
            get { return triggerMode; }
        }

        public bool LampEnable
        {
            set { lampEnable = value; }
            get { return lampEnable; }
        }

        #endregion


        #region Low level Control

        /// <summary>
        /// Sends with the ack-request flag and returns no data.
        /// </summary>
        private void SendCommand(MessageTypes MessageType)
        {
            SendReceiveMessage(MessageType, null, false);
        }

        //read integer from device
        private int ReadInt(MessageTypes MessageType)
        {
            // An empty reply (error 12, value not available) falls into the default case and
            // throws.
            byte[] retval = SendReceiveMessage(MessageType, null, true);
            // Replies of 1, 2 or 4 bytes are widened to int; the 2-byte case is read as unsigned,
            // so a maximum ADC count of 65535 stays 65535.
            switch (retval.Length)
            {
                case 1: return retval[0];
                case 2: return BitConverter.ToUInt16(retval, 0);
                case 4: return BitConverter.ToInt32(retval, 0);
                default: throw new CommunicationException("Unexpected length of reply " + retval.Length + ".");
            }
        }

        private string ReadString(MessageTypes MessageType)
        {
            // Decoded with Encoding.Default; an empty "not available" reply gives an empty string.
            return Encoding.Default.GetString(SendReceiveMessage(MessageType, null, true));
        }

        private string ReadString(MessageTypes MessageType, byte Parameter)
        {
            return Encoding.Default.GetString(SendReceiveMessage(MessageType, new byte[] { Parameter }, true));
        }

        private float ReadFloat(MessageTypes MessageType, byte Parameter)
        {
            byte[] retval = SendReceiveMessage(MessageType, new byte[] { Parameter }, true);
            // Replies shorter than 4 bytes, including an empty "not available" reply, give NaN.
            if (retval.Length < 4) return float.NaN;
            return BitConverter.ToSingle(retval, 0);
        }

        private float[] ReadFloatArray(MessageTypes MessageType)
        {
            byte[] retval = SendReceiveMessage(MessageType, null, true);
            // An empty reply also throws here, so a "not available" answer cannot be told apart
            // from a malformed one.
            if (retval.Length == 0 || retval.Length % 4 != 0) throw new Exception("Reply from device is not a float array.");
            float[] res = new float[retval.Length / 4];
            for (int i = 0; i < res.Length; i++)
                res[i] = BitConverter.ToSingle(retval, i * 4);
            return res;
        }


        private void WriteInt(MessageTypes MessageType, int Parameter)
        {
            // BitConverter gives 4 bytes in host byte order; 4 bytes fit in the inline parameter
            // block at bytes 24-39.
            SendReceiveMessage(MessageType, BitConverter.GetBytes(Parameter), false);
        }



        private byte[] ReadData(MessageTypes MessageType)
        {
            return SendReceiveMessage(MessageType, null, true);
        }



        //needs lock because input buffer is used for replies
        private byte[] SendReceiveMessage(MessageTypes MessageType, byte[] Data, bool ReadReply)
        {
            // Holds the port lock across write and read because the reply is parsed from the
            // shared inBytes buffer and must belong to this request.
            lock (port)
            {
                //Indices:
                //0-1     "Sync"					Message Identifier (Constant) -- always "Broadcast"
                //2-3 	  "Version"				Protocol Version Number (Ex: 4096=Ver 0x1000)
                //4-5 	  "flags"					Bit 0  = Response Flag -- set to true if message is a response(third party messages should use this flag setting)
                //                     Bit 2  = Acknowledgment Flag -- set to true when message is an ACK
                //                     Bit 3  = NACK Flag -- set to true if an error condition is present and stored in the "errNum" field
                //                     Bit 4  = Exception Error Flag. Set to true if an exception error is present and stored in the "errNum" field
                //                     Bit 5  = Protocol Not Correct
                //                     Bit 6  = Message Type Not Correct
                //                     Bit 7  = Reserved for later use
                //                     Bits 8-15 = Reserved
                //6-7     "errNum" 				Error Number: 2 bytes
                //8-11    "msgType" 				Message Type Number (Refer to Message Types Section): 4 bytes
                //12-19                 Reserved for Acknowledgment Data
                //20-22   "parameterLength_1"		Length of Parameter 0 in "Bytes": 3 bytes
                //23      "parameterLength_2" -- last byte of "parameterLength_1"
                //24-39   "parameter_1"				Parameter 1 - 16 bytes
                //40-43   "payloadLength"			Length of Payload in Bytes: 4 bytes
                //44-end  Payload parameter
                // end-4..end NetEnd - {C5,C4,C3,C2}

                int parameterLength = Data != null && Data.Length > 16 ? Data.Length : 0;
                // Data of up to 16 bytes goes inline at byte 24 with its length in byte 23; longer
                // data goes into the payload from byte 44.
                int parameterLength_smallpart = Data != null && Data.Length <= 16 ? Data.Length : 0;
                // The 20 extra bytes are the 16-byte unused area plus the 4-byte footer, so a
                // request without payload data has payloadLength 20.
                int payloadLength = parameterLength + 20;

                // 44 header bytes + 16 unused + 4 footer = 64, plus any long data; a 20-byte
                // parameter gives 84 bytes.
                byte[] request = new byte[64 + parameterLength];
                request[0] = 0xC1; request[1] = 0xC0;
                request[2] = (byte)protocolVersion; request[3] = (byte)(protocolVersion / 256);
                // Reads ask for a data reply with flags 0; writes set bit 2 to request an
                // acknowledgement instead.
                request[4] = (ReadReply) ? (byte)0x00 : (byte)0x04; //0x04 is 'ack request'
                // Message type is written little-endian, e.g. 0x1C00 becomes 00 1C 00 00.
                request[8] = (byte)MessageType; request[9] = (byte)((int)MessageType >> 8); request[10] = (byte)((int)MessageType >> 16); request[11] = (byte)((int)MessageType >> 24);
                request[23] = (byte)parameterLength_smallpart; //special length byte for parameter block -- _most_ parameters will have length=16
                request[40] = (byte)(payloadLength);
                request[41] = (byte)(payloadLength >> 8);
                request[42] = (byte)(payloadLength >> 16);
                request[43] = (byte)(payloadLength >> 24);
                int offset = 44;
                if (parameterLength_smallpart > 0)
                {
                    //copy data to smallpacket
                    for (int i = 0; i < Data.Length; i++)
                        request[24 + i] = Data[i];
                }
                else if (parameterLength > 0)
                {
                    // For 20 bytes of data this fills bytes 44-63; the skip below moves to 80 and
                    // the footer takes bytes 80-83.
                    for (int i = 0; i < Data.Length; i++)
                        request[offset++] = Data[i];
                }
                offset += 16; //skip 16 bytes of unused area
                request[offset++] = 0xC5; request[offset++] = 0xC4; request[offset++] = 0xC3; request[offset++] = 0xC2;
                port.Write(request, request.Length);

                // Reads exactly the 64-byte header, which also carries the first 20 payload bytes
                // at offsets 44-63.
                port.Read(inBytes, 64); //this must be the reply. Abort if not.
                lastFlags = BitConverter.ToInt16(inBytes, 4);
                lastErrorNumber = BitConverter.ToInt16(inBytes, 6);
                // With skipExceptions set, no header check is done and the data is parsed as
                // received.
                if (!skipExceptions)
                {
                    if ((lastFlags & 1) == 0)
                        throw new ArgumentException("Received message is not a response.");
                    // Error 12 returns an empty array: ReadInt and ReadFloatArray then throw,
                    // ReadFloat returns NaN, ReadString returns "".
                    if ((lastFlags & 0x8) != 0 && lastErrorNumber == 12)
                    {//special handling of error 12 = Value not available, return a zero-length parameter. Note that the other error conditions are also tested with exceptions
                        return new byte[0]; //This value signifies "data unavailable"
                    }
                    if ((lastFlags & 0x8) != 0)
                        throw new ArgumentException("NACK error " + lastErrorNumber + " received from device.");
                    if ((lastFlags & 0x10) != 0)
                        throw new ArgumentException("Exception error " + lastErrorNumber + " received from device.");
                    if ((lastFlags & 0x20) != 0)
                        throw new CommunicationException("Protocol number is deprecated.");
                    if ((lastFlags & 0x40) != 0)
                        throw new CommunicationException("Message type is deprecated.");

                    // The reply must echo the request's message type, or the stream is out of
                    // step.
                    if (BitConverter.ToInt32(inBytes, 8) != (int)MessageType)
                        throw new CommunicationException("Message types do not match.");
                }
                //get parameter
                byte[] retval = null;
                if (ReadReply)
                {
                    // The device's length counts 20 bytes beyond the data, so retvallen is the
                    // data length; e.g. a 2110-pixel spectrum gives 4272 - 20 = 4252.
                    payloadLength = BitConverter.ToInt32(inBytes, 40); //payload length as interpreted by the device
                    int retvallen = payloadLength - 20; //20 bytes reserved for small-parameter part lengths, unused
                    if (retvallen > 0)
                    {
                        retval = new byte[retvallen];
                        // This reads the rest of the data plus the 20 trailing bytes (unused area
                        // and footer), which fill the last 20 places before the shift.
                        port.Read(retval, retvallen);
                        //data in first packet must be copied
                        for (int i = retvallen - 1; i >= 20; i--)
                            retval[i] = retval[i - 20];
                        // The first 20 data bytes come from the header packet; Math.Min handles
                        // replies shorter than 20 bytes.
                        for (int i = 0, ncopy = Math.Min(20, retvallen); i < ncopy; i++)
                            retval[i] = inBytes[44 + i];
                    }
                    else
                    {
                        // alternative: short package "length-4" bytes, and the length field of the 20 length bytes set to 00
                        retval = new byte[inBytes[23]];
                        for (int i = 0; i < retval.Length; i++)
                            retval[i] = inBytes[24 + i];
                    }
                }
                return retval;
            }
        }

        /// <summary>
        /// Maps device error numbers to text; codes not listed give "Unknown error code".
        /// </summary>
        private string getErrorString(int errorCode)
        {
            switch (errorCode)
            {
                case 0: return "Success";
                case 1: return "Invalid/unsupported protocol";
                case 2: return "Unknown message type";
                case 3: return "Bad checksum";
                case 4: return "Message too large";
                case 5: return "Payload length does not match message type";
                case 6: return "Payload data invalid";
                case 7: return "Device not ready for given message type";
                case 8: return "Unknown checksum type";
                case 9: return "Device reset unexpectedly";
                case 10: return "Too many busses";
                case 11: return "Out of memory";
                case 12: return "Value not available";
                case 13: return "Internal Device Error";
                case 100: return "Could not decrypt properly";
                case 101: return "Firmware layout invalid";
                case 102: return "Data packet was wrong size";
                case 103: return "Hardware revision not compatible with firmware";
                case 104: return "Existing flash map not compatible with firmware";
                case 255: return "Operation/Response Deferred. Will take some time. Do not ACK or NACK yet.";
                default: return "Unknown error code";
            }
        }






        #endregion

    }
}
