using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Runtime.InteropServices;


namespace DeviceClasses
{
	public partial class AvantesSpectrometer : Spectrometer, IAutoExposure
	{
		// USB GUID
		static Guid DeviceInterfaceGuid = new Guid("{2967d846-1c91-4370-bab0-99a0b3711f75}");

		#region Device Commands

		private enum Cmd
		{
			GET_DEVICE_CONFIGURATION = 1,
			SET_DEVICE_CONFIGURATION = 2,

			PREPARE_MEASUREMENT = 5,
			START_MEASUREMENT = 6,

			GET_STORED_MEAS = 7,
			GET_AVG_STORED_MEAS = 8,
			SET_SD_CARD = 9,

			GET_DIGITAL_IN = 10,
			SET_DIGITAL_OUT = 11,
			GET_ANALOG_IN = 12,
			SET_ANALOG_OUT = 13,

			GET_VERSION_INFO = 14,
			STOP_MEASUREMENT = 15,
			SET_PWM = 16,

			SPECIAL_MEASUREMENT = 17,
			GET_RESET_REASON = 18,
			GET_IDENT = 19,
			GET_FILE = 20,
			GET_FILE_LEN = 21,
			GET_FIRST_FILE = 22,

			GET_NEXT_FILE = 23,
			DELETE_FILE = 24,
			SET_SYNC_MASTER = 25,
			SET_TRIGGER_MODE = 26,

			SET_PRE_SCAN = 28,
			ACKNOWLEDGE = 192
		};
		#endregion

		protected enum ExposureTypes { Normal, DarkSpectrum, ReferenceSpectrum }

		#region Private declarations
		private CommunicationInterface port;
		private DeviceType deviceType;

		private const int defaultTimeout = 500; // milliseconds

		// Serial, version, and other device information
		private AvsIdentity identity;
		private DeviceConfig deviceConfig;
		private string deviceName;
		protected int pixelCount;
		protected float[] wavelengths;

		// Auto exposure, always manual for Avantes spectrometers
		protected bool autoExposure = false;
		protected float autoExposureTime = 0.2f;

		// Integration time, averaging, and associated parameters
		protected float exposureTime;
		protected float minExposureTime;
		protected float maxExposureTime;
		protected int averaging = 1;
		protected int maxAveraging = 1;
		protected int numSpectraRemaining;
		protected ExposureTypes exposureType;

		// Spectrum data
		private int numDataValues;
		protected int firstSpectrumPixel;
		protected int firstDarkPixel;
		protected int numDarkPixels;
		protected int fixedOffset;
		protected int saturationLevel;

		// Measurement status
		private SpectrStatus status;
		private SpectrumData spd;
		private int triggerMode;

		// Data queue for acquired spectra.
		protected Queue<SpectrumData> spdQueue = new Queue<SpectrumData>();

		private float[] foundSpectrum;

		// Communication buffers
		private byte[] txbuffer = new byte[512];
		private byte[] rxbuffer = new byte[16384];
		private byte[] ackbytes = { 0x21, 0x00, 0x02, 0x00, 0xC0, 0x00 };

		// Sensor strings
		private string[] sensorStr = { "(none)", "Hamamatsu S8378-256", "Hamamatsu S8378-1024",
			"Sony ILX544", "Hamamatsu S9201", "Toshiba TCD1304", "TSL1301", "TSL1401", "Hamamatsu S8378-512", "Hamamatsu S9840",
			"Sony ILX511", "Hamamatsu S10420-2048x64", "Hamamatsu S11071-2048x64", "Hamamatsu S7031-1024x122", "Hamamatsu S7031-1024x58",
			"Hamamatsu S11071-2048x16", "Hamamatsu S11155", "SU256LSB", "SU512LDB", "?", "?",
			"Hamamatsu S11638", "Hamamatsu S11639", "Hamamatsu S12443", "Hamamatsu G9208-512", "?", "Hamamatsu S13496"};

		private float[] temp0Coeff = new float[5];
		private float[] temp1Coeff = new float[5];
		private float[] temp2Coeff = new float[5];

		// Device information
		private string manufacturer = "";
		private string serialNumber = "";
		#endregion

		/// <summary>
		/// Finds connected Avantes spectrometers.
		/// </summary>
		/// <returns>
		/// <para>A list of <see cref="AvantesSpectrometer"/> objects that represent the 
		/// devices found.</para>
		/// <para>If no spectrometers are found, an empty list will be returned.</para>
		/// </returns>
		public static AvantesSpectrometer[] FindDevices()
		{
			var foundDevices = new List<AvantesSpectrometer>();
			// Every interface with this GUID is wrapped. The VID and PID are read but not used to
			// filter.
			foreach (string devicePath in WinUsbInterface.FindInterfaces(DeviceInterfaceGuid))
			{
				WinUsbInterface.GetVidPidFromDevicePath(devicePath, out int vid, out int pid);
				var spectrometer = new AvantesSpectrometer(devicePath);
				foundDevices.Add(spectrometer);
			}
			return foundDevices.ToArray();
		}

		/// <summary>
		/// Creates a new spectrometer object
		/// </summary>
		/// <param name="devicePath">the device path to the communications interface</param>
		public AvantesSpectrometer(string devicePath)
		{
			port = new AvaUsbInterface(devicePath);
			(port as WinUsbInterface).InPipe = 0x86;
			(port as WinUsbInterface).OutPipe = 0x02;
			(port as WinUsbInterface).Timeout = defaultTimeout;
			manufacturer = (port as WinUsbInterface).Manufacturer.TrimEnd();
			deviceName = (port as WinUsbInterface).Product.TrimEnd();
			// Product names other than these two keep the enum default, AS5216.
			if (deviceName == "Mini")
			{
				deviceType = DeviceType.Mini;
			}
			else if (deviceName == "AS7010")
			{
				deviceType = DeviceType.AS7010;
			}
			serialNumber = (port as WinUsbInterface).SerialNumber.TrimEnd();

			// Set defaults before reading from device
			minExposureTime = 0.000001f;
			maxExposureTime = 600.0f;
			maxAveraging = int.MaxValue;
			// Identity is read at construction only to refresh the serial number. Failures are
			// ignored and the USB descriptor serial stays.
			try
			{
				// try to read serial number, ignoring errors as AS7010 may already be taken
				port.Open();
				// Flush pending data for up to 5 ms.
				(port as AvaUsbInterface).TryRead5ms(rxbuffer, rxbuffer.Length);
				identity = ReadStruct<AvsIdentity>(Cmd.GET_IDENT);
				serialNumber = ByteArrayToString(identity.SerialNumber);
			}
			catch { }
			port.Close();
		}

		/// <inheritdoc/>
		public override void Open()
		{
			lock (port)
			{
				port.Open();
			}

			try
			{
				identity = ReadStruct<AvsIdentity>(Cmd.GET_IDENT);
				deviceConfig = ReadStruct<DeviceConfig>(Cmd.GET_DEVICE_CONFIGURATION);
				numDataValues = deviceConfig.Detector_NumPixels;

				// read toggle (FPGA issue bug)
				port.Read(rxbuffer, 2);

				// Get initial values for diagnostic readings
				GetAnalogIn(6);
				GetAnalogIn(0);
				GetAnalogIn(4);
				GetAnalogIn(5);

				var sensorType = (SensorType)deviceConfig.Detector_SensorType;
				float maxWavelength = 1100;
				firstDarkPixel = 0;
				numDarkPixels = 0;
				firstSpectrumPixel = 0;
				fixedOffset = 0;
				saturationLevel = 65535; // Value for triggering saturation warning
				// The sensor type sets the dark-pixel and first-spectrum-pixel offsets, the
				// wavelength cutoff and, for the ILX sensors, a longer minimum exposure. Unlisted
				// sensors keep the defaults set above.
				switch (sensorType)
				{
					case SensorType.HAMS9201:
						maxWavelength = 1750.0F;
						break;
					case SensorType.TCD1304:
						firstDarkPixel = 0; numDarkPixels = 12; firstSpectrumPixel = 13;
						break;
					case SensorType.HAMS9840:
						firstDarkPixel = 0; numDarkPixels = 8; firstSpectrumPixel = 8;
						break;
					case SensorType.ILX554:
					case SensorType.ILX511:
						minExposureTime = 0.0011f;
						firstDarkPixel = 2; numDarkPixels = 14; firstSpectrumPixel = 18;
						break;
					case SensorType.HAMS10420_2048X64:
					case SensorType.HAMS11071_2048X64:
					case SensorType.HAMS7031_1024X122:
					case SensorType.HAMS7031_1024X58:
					case SensorType.HAMS11071_2048X16:
						firstDarkPixel = 0; numDarkPixels = 4; firstSpectrumPixel = 4;
						break;
					case SensorType.HAMS11155_2048:
						maxWavelength = 1200.0F; break;
					case SensorType.HAMG9208_512:
						maxWavelength = 2600.0F; break;
					case SensorType.HAMG13913:
						maxWavelength = 1750.0F; break;
					case SensorType.HAMS8378_256:
						break;
					case SensorType.HAMS8378_1024:
						break;
					case SensorType.HAMS13496:
						break;
					default:
						// unsupported, no changes
						break;
				}
				// Leading dark or unused pixels are dropped from the reported pixel count.
				pixelCount = numDataValues - firstSpectrumPixel;

				float[] polyCoeff = new float[5];
				for (int i = 0; i < 5; i++)
				{
					polyCoeff[i] = deviceConfig.Detector_WavelengthFit[i];
				}
				wavelengths = new float[pixelCount];
				for (int i = 0; i < pixelCount; i++)
				{
					// Fourth-order polynomial in Horner form. With coefficients {200, 0.5, 0, 0,
					// 0}, pixel 10 maps to 205.
					wavelengths[i] = polyCoeff[0] + (polyCoeff[1] +
					  (polyCoeff[2] + (polyCoeff[3] + polyCoeff[4] * i) * i) * i) * i;
					// The pixel count is cut at the first pixel past the sensor's maximum
					// wavelength, and that pixel is kept. The wavelengths array keeps its original
					// length.
					if (wavelengths[i] > maxWavelength)
					{
						pixelCount = i + 1;
						break;
					}
				}
				for (int i = 0; i < 5; i++)
				{
					temp0Coeff[i] = deviceConfig.TempSensor0_Fit[i];
					temp1Coeff[i] = deviceConfig.TempSensor1_Fit[i];
					temp2Coeff[i] = deviceConfig.TempSensor2_Fit[i];
				}

				// The property setters validate against the sensor limits set above. The cancel
				// then puts the device and the status into a known idle state.
				Averaging = 1; ExposureTime = 0.01f;
				CancelExposure();
			}
			catch
			{
				// A partly opened device is closed again before rethrowing, so a failed Open
				// leaves the port closed.
				lock (port)
				{
					port.Close();
				}
				throw;
			}
		}

		/// <inheritdoc/>
		public override void Close()
		{
			if (port.IsOpen)
			{
				// try to stop scan, ignoring errors if none was in process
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
		}

		/// <inheritdoc/>
		public override bool IsOpen
		{
			get { return port.IsOpen; }
		}

		/// <inheritdoc/>
		public override string DevicePath
		{
			get { return port.DevicePath; }
		}

		/// <inheritdoc/>
		public override string DeviceName
		{
			get { return deviceName; }
		}

		/// <inheritdoc/>
		public override string Manufacturer
		{
			get { return manufacturer; }
		}

		/// <inheritdoc/>
		public override string SerialNumber
		{
			get { return serialNumber; }
		}

		/// <inheritdoc/>
		/// <remarks>
		/// This is the number of data points returned in the values array of
		/// the <see cref="SpectrumData"/> object.
		/// </remarks>
		public override int PixelCount
		{
			get { return pixelCount; }
		}

		/// <inheritdoc/>
		public override float[] Wavelengths
		{
			get
			{
				return wavelengths;
			}
		}

		/// <summary>
		/// Returns the device software version string.
		/// </summary>
		public virtual string SoftwareVersion
		{
			get
			{
				return new Version(identity.SoftwareVersion[0],
				  identity.SoftwareVersion[1], identity.SoftwareVersion[2]).ToString();
			}
		}

		/// <summary>
		/// Returns the device hardware version string.
		/// </summary>
		public virtual string HardwareVersion
		{
			get
			{
				return new Version(identity.HardwareVersion[0],
				  identity.HardwareVersion[1], identity.HardwareVersion[2]).ToString();
			}
		}

		/// <inheritdoc/>
		public override float ActualTemperature
		{
			get
			{
				float volt = GetAnalogIn(6); // reads Vout of USB_Squared controller
				// A reading of 65.535 V, the 0xFFFF raw value, is reported as -300 degrees.
				if (volt == 65.535F)
				{
					return -300.0F;
				}
				// Same polynomial form as the wavelength fit, using the voltage from pin 6.
				return temp0Coeff[0] + (temp0Coeff[1]
				  + (temp0Coeff[2] + (temp0Coeff[3] + temp0Coeff[4] * volt) * volt) * volt) * volt;
			}
		}

		/// <summary>
		/// Returns the device settings.
		/// </summary>
		public virtual DeviceSettingsItem[] DeviceSettings
		{
			get
			{
				var settingsList = new List<DeviceSettingsItem>();

				settingsList.Add(new DeviceSettingsItem("Software Version", SoftwareVersion));

				Version version = new Version(identity.FpgaVersion[0], identity.FpgaVersion[1], identity.FpgaVersion[2]);
				settingsList.Add(new DeviceSettingsItem("FPGA Version", version.ToString()));

				settingsList.Add(new DeviceSettingsItem("Hardware Version", HardwareVersion));

				settingsList.Add(new DeviceSettingsItem("User-friendly name", ByteArrayToString(identity.UserFriendlyName)));

				float tpcb = GetAnalogIn(0);
				switch (deviceType)
				{
					case DeviceType.Mini:
						settingsList.Add(new DeviceSettingsItem("NTC1 onboard thermistor", $"{tpcb} V")); break;
					case DeviceType.AS7010:
						settingsList.Add(new DeviceSettingsItem("Thermistor on optical bench", $"{tpcb} V"));
						settingsList.Add(new DeviceSettingsItem("Digital temperature sensor", $"{ActualTemperature:0.00} °C"));
						break;
					default:
						settingsList.Add(new DeviceSettingsItem("Thermistor on optical bench", $"{tpcb} V"));
						settingsList.Add(new DeviceSettingsItem("Internal voltage 1V2", $"{GetAnalogIn(1)} V"));
						settingsList.Add(new DeviceSettingsItem("Supply voltage 5VIO", $"{GetAnalogIn(2)} V"));
						settingsList.Add(new DeviceSettingsItem("Supply voltage 5VUSB", $"{GetAnalogIn(3)} V"));
						settingsList.Add(new DeviceSettingsItem("NTC1 onboard thermistor", $"{ActualTemperature:0.00} °C"));
						break;
				}

				settingsList.Add(new DeviceSettingsItem("Analog Input 2", $"{GetAnalogIn(4)} V"));
				settingsList.Add(new DeviceSettingsItem("Analog Input 1", $"{GetAnalogIn(5)} V"));

				settingsList.Add(new DeviceSettingsItem("Config version", $"{deviceConfig.ConfigVersion}"));

				settingsList.Add(new DeviceSettingsItem("User-friendly ID", ByteArrayToString(deviceConfig.UserFriendlyId)));

				// The sensor type byte indexes sensorStr directly. The "?" entries keep the
				// indices aligned where the enum has no name.
				settingsList.Add(new DeviceSettingsItem("Sensor type", sensorStr[deviceConfig.Detector_SensorType]));

				settingsList.Add(new DeviceSettingsItem("Number of detector pixels", $"{deviceConfig.Detector_NumPixels}"));

				settingsList.Add(new DeviceSettingsItem("Enable nonlinearity correction",
				  deviceConfig.Detector_NLEnable == 1 ? "Yes" : "No"));

				settingsList.Add(new DeviceSettingsItem("Detector Gain", $"{deviceConfig.Detector_Gain[0]}  {deviceConfig.Detector_Gain[1]}"));
				settingsList.Add(new DeviceSettingsItem("Detector Offset", $"{deviceConfig.Detector_Offset[0]}  {deviceConfig.Detector_Offset[1]}"));
				settingsList.Add(new DeviceSettingsItem("Detector ExtOffset", $"{deviceConfig.Detector_ExtOffset}"));

				return settingsList.ToArray();
			}
		}

		// ----------- Auto exposure setting and time ---------------

		/// <summary>
		/// Obtains or Sets whether the device automatically chooses an
		/// appropriate integration time and averaging for a measurement.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown when value is out of range during set,
		/// see <see cref="ExposureTime"/> and <see cref="Averaging"/>.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// <para>Thrown when autoexposure is changed during data acquisition.</para>
		/// </exception>
		public virtual bool AutoExposure
		{
			get { return autoExposure; }
			set
			{
				// Avantes spectrometers do not have autoexposure functionality
				autoExposure = value;
			}
		}

		/// <summary>
		/// Gets or sets the auto exposure time setting.
		/// </summary>
		/// <remarks>
		/// <para>Changing this setting does not change <see cref="ExposureTime"/>.</para>
		/// <para>Instead, changing this setting may cause exposure time and averaging
		/// to be modified so that the most recently acquired spectrum more closely
		/// matches this setting.</para>
		/// <para>Defaults to 0.2 s.</para>
		/// </remarks>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Thrown during set when the value
		/// is not within the range of
		/// <see cref="Spectrometer.MinExposureTime"/> and
		/// <see cref="Spectrometer.MaxExposureTime"/>.
		/// </exception>
		public virtual float AutoExposureTime
		{
			get { return autoExposureTime; }
			set
			{
				if (value < minExposureTime || value > maxExposureTime)
				{
					throw new ArgumentOutOfRangeException("Invalid auto exposure time.");
				}
				autoExposureTime = value;
				// The exposure is shortened when it exceeds the target, so at least one scan fits.
				if (exposureTime > autoExposureTime)
				{
					ExposureTime = autoExposureTime;
				}
				// Averaging is chosen so that averaging times exposure is close to the auto
				// exposure time, with a 5 ms floor on the divisor. With 0.2 s and 0.01 s this
				// gives 20. The result is clamped to the range 1 to maxAveraging.
				int newAveraging = (int)(autoExposureTime / Math.Max(ExposureTime, 0.005F) + 0.5F);
				if (newAveraging > maxAveraging)
				{
					newAveraging = maxAveraging;
				}
				else if (newAveraging < 1)
				{
					newAveraging = 1;
				}
				Averaging = newAveraging;
			}
		}

		// ---------------- Exposure time and averaging ---------------

		/// <inheritdoc/>
		public override float ExposureTime
		{
			get { return exposureTime; }
			set
			{
				if (value < minExposureTime || value > maxExposureTime)
				{
					throw new ArgumentOutOfRangeException("Invalid exposure time.");
				}
				// Changes are refused only while auto exposure is on and spectra are still
				// pending.
				if (autoExposure && numSpectraRemaining != 0)
				{
					throw new InvalidOperationException
					  ("Cannot change exposure time during auto exposure.");
				}
				exposureTime = value;
			}
		}

		/// <inheritdoc/>
		public override float MinExposureTime
		{
			get { return minExposureTime; }
		}

		/// <inheritdoc/>
		public override float MaxExposureTime
		{
			get { return maxExposureTime; }
		}

		/// <inheritdoc/>
		public override int Averaging
		{
			get { return averaging; }
			set
			{
				if (value < 1 || value > maxAveraging)
				{
					throw new ArgumentOutOfRangeException("Invalid averaging value.");
				}
				if (autoExposure && numSpectraRemaining != 0)
				{
					throw new InvalidOperationException
					  ("Cannot change averaging during auto exposure.");
				}
				averaging = value;
			}
		}

		/// <inheritdoc/>
		public override int MaxAveraging
		{
			get { return maxAveraging; }
		}

		/// <inheritdoc/>
		public override void StartExposure(int NumSpectra)
		{
			exposureType = ExposureTypes.Normal;
			numSpectraRemaining = NumSpectra;
			spdQueue.Clear();
			takeSpectrum();
		}

		/// <summary>
		/// Takes a dark spectrum. 
		/// Call this when the spectrometer is closed and the lens is covered.
		/// </summary>
		/// <remarks>
		/// Only Full Frame (non-coadd) dark scans are currently supported.
		/// </remarks>
		public virtual void TakeDarkSpectrum()
		{
			exposureType = ExposureTypes.DarkSpectrum;
			numSpectraRemaining = 1;
			spdQueue.Clear();
			takeSpectrum();
		}

		/// <summary>
		/// Takes a reference spectrum. 
		/// Call this only when the spectrometer is opened 
		/// and the lens is pointing at a white reflectance target.
		/// </summary>
		public virtual void TakeReferenceSpectrum()
		{
			exposureType = ExposureTypes.ReferenceSpectrum;
			numSpectraRemaining = 1;
			spdQueue.Clear();
			takeSpectrum();
		}

		private void takeSpectrum()
		{
			MeasConfig mc = new MeasConfig();
			// Averaged pixels are requested starting at pixel 0, so the stop pixel is the last
			// index of the trimmed pixel range. The multi-byte fields are byte-swapped because the
			// device uses big-endian order.
			mc.StopPixel = ConvertEndianess((ushort)(this.pixelCount - 1)); // first pixel needs to be 0
			// Exposure time is kept in seconds and sent in milliseconds, so 0.01 s is sent as
			// 10.0.
			mc.IntegrationTime = ConvertEndianess(exposureTime * 1000);
			mc.NumAverages = ConvertEndianess((uint)averaging);
			mc.OffsetCorrection_Enable = 0;
			WriteStruct(Cmd.PREPARE_MEASUREMENT, mc);
			WriteWord(Cmd.START_MEASUREMENT, 1);
			spd = new SpectrumData();
			spd.ExposureTime = exposureTime;
			spd.Averaging = averaging;
			spd.TimeStamp = DateTime.Now;
			// This clears any spectrum captured earlier so that a stale one is not reported as
			// this measurement.
			foundSpectrum = null; // so we don't read a previously placed spectrum
			status = SpectrStatus.TakingSpectrum;
		}

		/// <summary>
		/// Cancels spectrum acquisition without changing any current settings.
		/// </summary>
		public override void CancelExposure()
		{
			if (status == SpectrStatus.WaitingForTrigger || status == SpectrStatus.TakingSpectrum)
			{
				SendCommand(Cmd.STOP_MEASUREMENT);
			}
			numSpectraRemaining = 0;
			// Reading the status clears the device's done event and result fields, even when no
			// measurement was running.
			GetStatus(out int _); // Clear status done event and result fields of device
			status = SpectrStatus.Idle;
			numSpectraRemaining = 0;
		}

		// ---------------- Status and spectrum data ---------------

		/// <inheritdoc/>
		public override SpectrumData GetSpectrumData()
		{
			// Spectra are consumed in FIFO order, and each call removes one.
			if (spdQueue.Count == 0)
			{
				throw new InvalidOperationException("No spectrum available.");
			}
			return spdQueue.Dequeue();
		}

		/// <inheritdoc/>
		public override float[] GetSpectrum()
		{
			if (spdQueue.Count == 0)
			{
				throw new InvalidOperationException("No spectrum available.");
			}
			return spdQueue.Dequeue().Values;
		}

		private int TriggerMode
		{
			get { return triggerMode; }
			set
			{
				triggerMode = value;
			}
		}

		// ---------------- Diagnostic information ---------------

		public float GetAnalogIn(int Pin)
		{
			// The device reports millivolts, and the result is converted to volts.
			ushort volt = ReadWord(Cmd.GET_ANALOG_IN, (byte)Pin);
			return volt / 1000.0F;
		}

		private void SendCommand(Cmd cmd)
		{
			SendReceiveData(cmd, 0);
		}

		private ushort ReadWord(Cmd cmd, byte parameter)
		{
			// A one-byte parameter goes in the first payload byte.
			txbuffer[6] = parameter;
			int nRead = SendReceiveData(cmd, 1);
			if (nRead != 2)
			{
				throw new CommunicationException("Device response size mismatch.");
			}
			return BitConverter.ToUInt16(rxbuffer, 0);
		}

		private void WriteWord(Cmd cmd, ushort value)
		{
			// Words are written high byte first, while ReadWord decodes replies as little-endian.
			txbuffer[6] = (byte)(value >> 8 & 0xFF);
			txbuffer[7] = (byte)(value & 0xFF);
			SendReceiveData(cmd, 2);
		}

		private T ReadStruct<T>(Cmd cmd) where T : struct
		{
			int nRead = SendReceiveData(cmd, 0);
			// The reply size must equal the marshaled size of T, because a short reply would be
			// marshaled from stale bytes.
			if (nRead != Marshal.SizeOf(typeof(T)))
			{
				throw new CommunicationException("Device response size mismatch.");
			}
			return ByteArrayToStructure<T>(rxbuffer);
		}

		private void WriteStruct<T>(Cmd cmd, T str) where T : struct
		{
			int size = Marshal.SizeOf(typeof(T));
			byte[] buffer = StructureToByteArray(str);
			// Struct bytes are copied after the 6-byte header. txbuffer has 512 bytes, so larger
			// structs would not fit.
			for (int i = 0; i < size; i++)
			{
				txbuffer[i + 6] = buffer[i];
			}
			SendReceiveData(cmd, size);
		}

		private int SendReceiveData(Cmd cmd, int numTxBytes)
		{
			lock (port)
			{
				// Transmit data bytes
				txbuffer[0] = 0x20;
				txbuffer[1] = 0x00;
				int len = numTxBytes + 2;
				txbuffer[2] = (byte)(len & 0xFF); // length low
				txbuffer[3] = (byte)(len >> 8 & 0xFF); // length high
				txbuffer[4] = (byte)cmd;
				txbuffer[5] = 0x00;
				// The total written is the header plus the payload. For a 2-byte word, len is 4
				// and 8 bytes go out.
				port.Write(txbuffer, len + 4);

				// Check for the error case that comes with a 6-byte answer packet
				int nRead = port.Read(rxbuffer, 6);
				if (rxbuffer[0] == 33)
				{   // we got a spectrum data chunk. Unlikely, but place it in in the buffer
					foundSpectrum = ReadSpectrumContinued();
					// now read the result of the command that was sent.
					nRead = port.Read(rxbuffer, 6);
				}
				if (nRead < 6)
				{
					throw new TimeoutException("Device communication timeout.");
				}
				if (rxbuffer[0] != 32)
				{
					throw new CommunicationException("Unexpected response type 0x" +
					  rxbuffer[0].ToString("X2") + ".");
				}
				// Payload length in the reply header counts the two command bytes, so they are
				// subtracted. A reply declaring 10 (0x0A, 0x00) carries 8 data bytes.
				int nData = rxbuffer[2] + 256 * rxbuffer[3] - 2;
				// A zero in the command byte marks an error reply. The remaining bytes are drained
				// so the next exchange starts on a packet boundary, and the error code is taken
				// from the first bytes of that payload, which the read places at the buffer start.
				if (rxbuffer[4] == 0)
				{   // we got an error instead of a normal response
					nRead = port.Read(rxbuffer, nData); // flush rest
					throw new CommunicationException("Error code 0x" + ((rxbuffer[1] << 8) + rxbuffer[0]).ToString("X2") + " received.");
				}
				else if (rxbuffer[4] != (int)cmd + 0x80)
				{   // we got an unexpected command answer
					throw new CommunicationException("Unexpected command 0x" +
					  rxbuffer[4].ToString("X2") + " in device response.");
				}
				// A declared payload of 0x55 is read as 0x56 bytes.
				if (nData == 0x55)
					nData++; // undocument exception in console application
				if (nData > 0)
				{
					// The receive buffer grows to fit large replies and is never shrunk.
					if (nData > rxbuffer.Length)
					{
						rxbuffer = new byte[nData];
					}
					nRead = port.Read(rxbuffer, nData);
					if (nRead != nData)
					{
						throw new CommunicationException("Only " + nRead.ToString() +
						  " instead of " + nData.ToString() + " data bytes received.");
					}
				}
				return nData;
			}
		}

		/// <summary>
		/// Returns a spectrum if one could be read, or null if none was available.
		/// If possible, never call this function when no spectrum is expected.
		/// A spectrum that arrived earlier in response to another command is returned first.
		/// </summary>
		private float[] TryReadSpectrum()
		{
			// A spectrum captured during an unrelated command exchange is handed out once and then
			// cleared.
			if (foundSpectrum != null)
			{
				float[] tempSpectrum = foundSpectrum;
				foundSpectrum = null;
				return tempSpectrum;
			}
			lock (port)
			{
				// try to read; 0 bytes, or -1 when the 5 ms pass, means none available
				if ((port as AvaUsbInterface).TryRead5ms(rxbuffer, rxbuffer.Length) <= 0)
				{
					return null;
				}

				if (rxbuffer[0] != 33)
				{
					throw new CommunicationException("Unexpected reply message.");
				}
				return ReadSpectrumContinued();
			}
		}


		/// <summary>
		/// Processes a detected spectrum that answers to a start measurement command.
		/// </summary>
		private float[] ReadSpectrumContinued()
		{   // we got a spectrum data chunk
			float[] values = new float[numDataValues];
			// The total length is taken from the header already in rxbuffer before the buffer is
			// reused for the body read.
			int len = rxbuffer[2] + 256 * rxbuffer[3]; // length
			if (len > rxbuffer.Length)
			{
				rxbuffer = new byte[len];
			}
			int type = rxbuffer[4];
			// The body read overwrites the header, and the type byte was saved just before.
			port.Read(rxbuffer, len);
			int index = 0;
			index += 4; // skip the 4-byte header
			// Type 0xB0 carries 16-bit big-endian pixel values. The length covers the header
			// bytes, so (len - 6) / 2 must equal the configured pixel count.
			if (type == 0xB0)
			{
				if ((len - 6) / 2 != numDataValues)
				{
					throw new CommunicationException("Pixel number mismatch.");
				}
				for (int i = 0; i < numDataValues; i++)
				{
					values[i] = (rxbuffer[index++] << 8) + rxbuffer[index++];
				}
			}
			else if (type == 0xB1)
			{
				if ((len - 6) / 4 != numDataValues)
				{
					throw new CommunicationException("Pixel number mismatch.");
				}
				index += 2;
				for (int i = 0; i < numDataValues; i++)
				{
					values[i] = (uint)((rxbuffer[index++] << 24) + (rxbuffer[index++] << 16)
					  + (rxbuffer[index++] << 8) + rxbuffer[index++]);
				}
			}
			else
			{
				throw new CommunicationException("Unexpected command code in unsolicited data.");
			}
			// MUST send acknowledge
			port.Write(ackbytes, 6);
			return values;
		}

		// Functions to convert structures to/from arrays of bytes.
		private T ByteArrayToStructure<T>(byte[] bytes) where T : struct
		{
			// The array is pinned so that the GC cannot move it while it is being marshaled.
			GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			T stuff = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
			handle.Free();
			return stuff;
		}

		private byte[] StructureToByteArray<T>(T str) where T : struct
		{
			int size = Marshal.SizeOf<T>(str);
			byte[] bytes = new byte[size];
			IntPtr buffer = Marshal.AllocHGlobal(size);
			Marshal.StructureToPtr(str, buffer, true);
			Marshal.Copy(buffer, bytes, 0, size);
			Marshal.FreeHGlobal(buffer);
			return bytes;
		}
		private string ByteArrayToString(byte[] data)
		{
			// Device strings are zero-terminated ASCII, or fill the whole field when they contain
			// no zero byte.
			int numBytes = Array.IndexOf(data, (byte)0);
			if (numBytes < 0) numBytes = data.Length;
			return System.Text.Encoding.ASCII.GetString(data, 0, numBytes);
		}

		// Functions to convert between endianness
		private float ConvertEndianess(float f)
		{
			byte[] buffer = BitConverter.GetBytes(f);
			Array.Reverse(buffer);
			return BitConverter.ToSingle(buffer, 0);
		}
		private UInt16 ConvertEndianess(UInt16 i)
		{
			// Swaps the two bytes, so 0x1234 becomes 0x3412.
			return (ushort)(((i & 0x00FF) << 8) + ((i & 0xFF00) >> 8));
		}

		private UInt32 ConvertEndianess(UInt32 i)
		{
			byte[] buffer = BitConverter.GetBytes(i);
			Array.Reverse(buffer);
			return BitConverter.ToUInt32(buffer, 0);
		}

		// ----------- Structure definitions and enumerations ---------------------

#pragma warning disable 0169

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct AvsIdentity
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public byte[] SoftwareVersion;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public byte[] FpgaVersion;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public byte[] HardwareVersion;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
			public byte[] SerialNumber;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
			public byte[] UserFriendlyName;
		};

		private enum Interfaces
		{
			RS232,
			USB5216,
			USBMINI,
			USB7010,
			ETH7010
		};

		/// <summary>
		/// Byte-packed to match the device layout. The summed field sizes give 41 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct MeasConfig
		{
			public ushort StartPixel; // 2
			public ushort StopPixel;  // 2
			public float IntegrationTime; // 4
			public uint IntegrationDelay; // 4
			public uint NumAverages; // 4
			public byte OffsetCorrection_Enable; //1
			public byte OffsetCorrection_ForgetPercentage; //1
			public ushort Smoothing_SmoothPix; //2
			public byte Smoothing_SmoothModel; //1
			public byte SaturationDetection; // 1
			public byte Trigger_Mode; // 1
			public byte Trigger_Source; // 1
			public byte Trigger_SourceType; // 1
			public ushort Control_StrobeControl; // 2
			public uint Control_LaserDelay; // 4
			public uint Control_LaserWidth; // 4
			public float Control_LaserWaveLength; // 4
			public ushort Control_StoreToRam; // 2
			// MeasConfig total 41 bytes
		};

		private enum DeviceStatus : byte
		{
			UNKNOWN,
			USB_AVAILABLE,
			USB_IN_USE_BY_APPLICATION,
			USB_IN_USE_BY_OTHER,
			ETH_AVAILABLE,
			ETH_IN_USE_BY_APPLICATION,
			ETH_IN_USE_BY_OTH,
			ETH_ALREADY_IN_USE_USB
		};

		private enum SensorType : byte
		{
			NONE, HAMS8378_256, HAMS8378_1024, ILX554,
			HAMS9201, TCD1304, TSL1301, TSL1401, HAMS8378_512, HAMS9840, ILX511,
			HAMS10420_2048X64, HAMS11071_2048X64, HAMS7031_1024X122, HAMS7031_1024X58,
			/// <summary>
			/// Values 19 and 20 are skipped, so HAMS11638 is pinned to 21 to keep the later values
			/// aligned with the device codes.
			/// </summary>
			HAMS11071_2048X16, HAMS11155_2048, SU256LSB, SU512LDB, HAMS11638 = 21,
			HAMS11639, HAMS12443, HAMG9208_512, HAMG13913, HAMS13496
		};

		/// <summary>
		/// Byte-packed image of the device configuration. ReadStruct requires the reply length to
		/// equal its marshaled size, so the field sizes, including the reserved padding, must stay
		/// unchanged.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct DeviceConfig
		{
			public ushort Len;
			public ushort ConfigVersion;

			// user info
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public byte[] UserFriendlyId;

			// general detector/spectrometer info
			public byte Detector_SensorType;
			public ushort Detector_NumPixels;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public float[] Detector_WavelengthFit;

			public byte Detector_NLEnable;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public double[] Detector_NLCorrect;
			public double Detector_LowNLCounts; // low  mid point for NL correction, e.g 57,500
			public double Detector_HighNLCounts; // high mid point for NL correction, e.g 58,500
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public float[] Detector_Gain;  // Gain and Reserved both read back as garbage
			public float Detector_Reserved;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public float[] Detector_Offset; // [0] = A and [1] = B Coeff, E.g. -119.4 and 0.0046461
			public float Detector_ExtOffset; // Fixed pix. spectral bias in counts, e.g. 996

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
			public ushort[] Detector_DefectivePixels;

			public ushort Irradiance_Calibration_SmoothPix;
			public byte Irradiance_Calibration_SmoothModel;
			public float Irradiance_Calibration_CalInttime; // calibration integration time
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
			public float[] Irradiance_Calibration_ConversionTable;
			public byte Irradiance_CalibrationType;
			public uint Irradiance_FiberDiameter;

			public ushort Reflectance_Calibration_SmoothPix;
			public byte Reflectance_Calibration_SmoothModel;
			public float Reflectance_Calibration_CalInttime;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
			public float[] Reflectance_Calibration_ConversionTable;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
			public float[] SpectrumCorrect;

			public byte StandAlone_Enable;
			public MeasConfig StandAlone_MeasConfig;
			public short StandAlone_Nmsr;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
			public byte[] Reserved0;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public float[] TempSensor0_Fit; // == TEC Chip Temp (Thermistor adjustable with onboard trimpot)
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public float[] TempSensor1_Fit; // == Sensor Core Temp (Thermistor wired from detector)
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
			public float[] TempSensor2_Fit;

			public byte TEC_Enable;
			public float TEC_Setpoint;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public float[] TEC_DacFit;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public float[] ProcessControl_AnalogLow;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
			public float[] ProcessControl_AnalogHigh;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public float[] ProcessControl_DigitalLow;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
			public float[] ProcessControl_DigitalHigh;

			// Avantes reserved space: Ethernet settings (IPv4)
			private UInt32 m_IpAddr;
			private UInt32 m_NetMask;
			private UInt32 m_Gateway;
			private byte m_DhcpEnabled;
			private UInt16 m_TcpPort;
			private byte m_LinkStatus;

			//remaining reserved space
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 13816)]
			public byte[] Reserved1;
		};

		private enum DeviceType
		{
			AS5216,
			Mini,
			AS7010
		}
	}
#pragma warning restore 0169
}
