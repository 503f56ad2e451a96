// Stand-in for a GalsafenLink spectrometer on a serial line, so that the program's device jobs can
// run without the hardware. It is not the device's firmware: it is written from the program's own
// protocol code (GalsafenLinkUartInterface, GalsafenLinkSpectrometer and GalsafenLinkDeviceSettings
// in 006_DeviceClasses, and their callers in 005_Inspective) and speaks the device side of that
// protocol on its standard input and output, which start.sh joins to the pseudo-terminal COM7.
//
// Frame from the program: 02 F1 00 00, payload length (int32), payload (command, parameters).
// Frame to the program: interface error (int32, 0), payload length (int32), payload: a status word
// (int32: 0, or an error class in bits 8 and up, as SendReceiveMessage decodes it), then the data.
// Commands: type * 0x1000 | action | item for the settings tables (1 parameters, 2 device
// properties, 3 measured values), 0x4000 and up for spectra and memory, below 0x100 for actions.

using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace GalsafenLinkDevice
{
    class Program
    {
        static void Main()
        {
            Stream input = Console.OpenStandardInput();
            Stream output = Console.OpenStandardOutput();
            var device = new Spectrometer();
            // Frames are read on their own thread, so that the ones that arrive while the device is
            // hung (watchdog test) can be dropped as a rebooting device drops them.
            var frames = new BlockingCollection<Tuple<long, byte[]>>();
            new Thread(() => ReadFrames(input, frames)) { IsBackground = true }.Start();
            foreach (var frame in frames.GetConsumingEnumerable())
            {
                if (frame.Item1 < device.AwakeSince) continue;
                if (frame.Item2 == null)
                {
                    // Not a frame: an interface error, as GalsafenLinkUartInterface.Read checks it.
                    Send(output, new byte[0], 1);
                    continue;
                }
                foreach (byte[] reply in device.Execute(frame.Item2))
                    Send(output, reply, 0);
            }
        }

        static void ReadFrames(Stream input, BlockingCollection<Tuple<long, byte[]>> frames)
        {
            var header = new byte[8];
            while (ReadAll(input, header, 8))
            {
                int length = BitConverter.ToInt32(header, 4);
                byte[] message = null;
                if (header[0] == 0x02 && header[1] == 0xF1 && header[2] == 0 && header[3] == 0 && length >= 0 && length <= 0x10000)
                {
                    message = new byte[length];
                    if (!ReadAll(input, message, length)) break;
                }
                frames.Add(Tuple.Create(Spectrometer.Uptime.ElapsedTicks, message));
            }
            frames.CompleteAdding();
        }

        static bool ReadAll(Stream input, byte[] buffer, int count)
        {
            for (int n = 0, r; n < count; n += r)
                if ((r = input.Read(buffer, n, count - n)) <= 0) return false;
            return true;
        }

        static void Send(Stream output, byte[] payload, int interfaceError)
        {
            var frame = new byte[8 + payload.Length];
            BitConverter.GetBytes(interfaceError).CopyTo(frame, 0);
            BitConverter.GetBytes(payload.Length).CopyTo(frame, 4);
            payload.CopyTo(frame, 8);
            output.Write(frame, 0, frame.Length);
            output.Flush();
        }
    }

    /// <summary>
    /// A refusal: the status word of the reply.
    /// </summary>
    class DeviceError : Exception
    {
        public int Code;
        public DeviceError(int code) { Code = code; }
    }

    /// <summary>
    /// One entry of a settings table. Numbers are kept in their four-byte form (floats as their
    /// bits), strings as text; types are those of SettingsDataType.
    /// </summary>
    class Item
    {
        public const int Int32 = 0, UInt32 = 1, Float = 2, Version = 3, String = 4, Boolean = 5, Hex = 6;
        public string Name, Unit = "", Text = "";
        public int Type, Min, Max, Default, Value;

        public Item(string name, int type, string unit, int min, int max, int def)
        {
            Name = name; Type = type; Unit = unit; Min = min; Max = max; Default = Value = def;
        }

        public Item(string name, string text)
        {
            Name = name; Type = String; Text = text;
        }

        public bool Accepts(int v)
        {
            switch (Type)
            {
                case Float:
                    float f = F(v), fmin = F(Min), fmax = F(Max);
                    return fmax <= fmin || (f >= fmin && f <= fmax);
                case UInt32: case Hex: case Version:
                    return (uint)v >= (uint)Min && (uint)v <= (uint)Max;
                default:
                    return v >= Min && v <= Max;
            }
        }

        public static int F(float f) => BitConverter.ToInt32(BitConverter.GetBytes(f), 0);
        public static float F(int bits) => BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
    }

    /// <summary>
    /// The device: its settings tables, calibration spectra, user data, spectrum buffer and the
    /// acquisition, which is brought up to date (spectra completed by now) before each command.
    /// </summary>
    class Spectrometer
    {
        public static readonly Stopwatch Uptime = Stopwatch.StartNew();
        public long AwakeSince;

        const int BufferSize = 100;
        const double FullScale = 65535, ReadNoise = 8, ReadoutMs = 1;
        enum Kind { Light, Dark, Reference }
        // Calibration spectra by slot (GalsafenLinkSpectrometer.CalibrSpectra).
        const int OffsetLowGain = 0, OffsetHighGain = 1, Prnu = 2, FactoryDark = 3, FactorySensCal = 4,
            DarkSpectrum = 5, SensitivityCal = 6, RefSpectrum = 7, ReflectionStandard = 8;

        Item[] parameters = new Item[16], properties = new Item[53], measured = new Item[9];
        int[] factoryProperties;
        byte[][] calibr = new byte[10][];
        byte[] userData = new byte[0];
        Queue<byte[]> spectra = new Queue<byte[]>();
        Random rnd = new Random();

        bool acquiring;
        Kind acqKind;
        int acqCount, acqDone;
        double acqStart, acqPeriod;
        DateTime clock = DateTime.Now;
        double clockSetAt;

        public Spectrometer()
        {
            parameters[0] = new Item("ExposureTime", Item.UInt32, "us", 10, 10000000, 100000);
            parameters[1] = new Item("Averaging", Item.UInt32, "", 1, 1000, 1);
            parameters[2] = new Item("AuxVoltageEnable", Item.UInt32, "", 0, 2, 0);
            parameters[4] = new Item("TriggerInConfiguration", Item.Hex, "", 0, 0xFFFF, 0);
            parameters[5] = new Item("TriggerInDelay", Item.UInt32, "us", 0, 10000000, 0);
            parameters[6] = new Item("TriggerInEnable", Item.Boolean, "", 0, 1, 0);
            parameters[8] = new Item("TurnOffLeds", Item.Boolean, "", 0, 1, 0);
            parameters[9] = new Item("AutoExposureEnable", Item.Boolean, "", 0, 1, 0);
            parameters[10] = new Item("AutoExposureTime", Item.UInt32, "us", 10000, 10000000, 200000);
            parameters[13] = new Item("SensorGain", Item.UInt32, "", 0, 1, 0);
            parameters[14] = new Item("SubtractDark", Item.Boolean, "", 0, 1, 0);
            parameters[15] = new Item("IntensityUnit", Item.UInt32, "", 0, 5, 0);

            properties[0] = new Item("DeviceID", Item.Hex, "", 0, -1, 0x354F0104);
            properties[1] = new Item("SerialNumber", "GL-000042");
            properties[2] = new Item("Manufacturer", "Galsafen");
            properties[3] = new Item("ModelName", "Siena");
            properties[4] = new Item("HardwareVersion", Item.Version, "", 0, -1, 0x05000000);
            properties[5] = new Item("SoftwareVersion", Item.Version, "", 0, -1, 0x04040200);
            properties[7] = new Item("PixelCount", Item.UInt32, "", 1, 4096, 2048);
            properties[8] = new Item("SensorType", Item.UInt32, "", 0, 18, 3);
            properties[9] = new Item("ElectronicsType", Item.UInt32, "", 0, 5, 5);
            properties[10] = new Item("ReadoutSettings", Item.Hex, "", 0, 0xFFF, 0x6);
            properties[20] = new Item("UserDataMaxSize", Item.UInt32, "bytes", 0, 4096, 4096);
            properties[21] = new Item("SamplingPoint", Item.UInt32, "", 1, 78, 39);
            properties[28] = new Item("WavelengthCoeff0", Item.Float, "nm", 0, 0, Item.F(350f));
            properties[29] = new Item("WavelengthCoeff1", Item.Float, "nm", 0, 0, Item.F(0.2f));
            properties[30] = new Item("WavelengthCoeff2", Item.Float, "nm", 0, 0, 0);
            properties[31] = new Item("WavelengthCoeff3", Item.Float, "nm", 0, 0, 0);
            properties[52] = new Item("HardwareConfiguration", Item.UInt32, "", 0, 1, 0);
            factoryProperties = properties.Select(p => p?.Value ?? 0).ToArray();

            measured[0] = new Item("Status", Item.Hex, "", 0, -1, 0);
            measured[1] = new Item("Temperature", Item.Float, "degC", 0, 0, 0);
            measured[3] = new Item("SysTick", Item.UInt32, "ms", 0, -1, 0);
            measured[7] = new Item("SpectrumBufferSize", Item.UInt32, "", 0, -1, BufferSize);
            measured[8] = new Item("SupplyVoltage", Item.Float, "V", 0, 0, 0);

            foreach (Item[] table in new[] { parameters, properties, measured })
                for (int i = 0; i < table.Length; i++)
                    if (table[i] == null) table[i] = new Item("Reserved" + i, Item.Int32, "", 0, 0, 0);

            // What the device brings from the factory: offset, PRNU, dark and sensitivity spectra.
            var offset = Enumerable.Range(0, PixelCount).Select(p => (float)Offset(p)).ToArray();
            calibr[OffsetLowGain] = Encode(offset, 0, 0, 0, "counts", 0);
            calibr[OffsetHighGain] = Encode(offset, 0, 0, 0, "counts", 0);
            calibr[Prnu] = Encode(Enumerable.Repeat(1f, PixelCount).ToArray(), 0, 0, 0, "", 0);
            calibr[FactoryDark] = Measure(Kind.Dark, Now);
            calibr[FactorySensCal] = Encode(Enumerable.Range(0, PixelCount)
                .Select(p => (float)(Math.Max(Rate(Wavelength(p)) / 250, 0.05) / 2e-3)).ToArray(), 0, 0, 0xF, "mW/(m2 nm)", 0);
        }

        int PixelCount => properties[7].Value;
        int ExposureUs => parameters[0].Value;
        int Averaging => parameters[1].Value;
        bool WaitsForTrigger => parameters[6].Value != 0;
        bool AutoExposure => parameters[9].Value != 0;
        bool SubtractDark => parameters[14].Value != 0;
        int IntensityUnit => parameters[15].Value;
        static double Now => Uptime.Elapsed.TotalMilliseconds;

        /// <summary>
        /// The replies to one command: none while hung, several for GetAllAvailableSpectra.
        /// </summary>
        public IEnumerable<byte[]> Execute(byte[] message)
        {
            int cmd = message.Length < 4 ? -1 : BitConverter.ToInt32(message, 0) & 0xFFFF;
            Advance();
            if (cmd == 0xFE)
            {
                // Watchdog test: the firmware hangs until its watchdog restarts it.
                Thread.Sleep(2000);
                Reboot();
                AwakeSince = Uptime.ElapsedTicks;
                yield break;
            }
            if (cmd == 0x0A)
            {
                // GetAllAvailableSpectra: the status word, then each spectrum as its own packet.
                int n = spectra.Count;
                yield return Reply(StatusWord());
                for (int i = 0; i < n; i++)
                    yield return Reply(spectra.Dequeue());
                yield break;
            }
            byte[] reply;
            try { reply = Command(cmd, message); }
            catch (DeviceError e) { reply = BitConverter.GetBytes(e.Code); }
            catch (Exception) { reply = BitConverter.GetBytes(0x0800); } // internal error
            yield return reply;
        }

        byte[] Command(int cmd, byte[] m)
        {
            int type = (cmd >> 12) & 0x7;
            if (cmd >= 0 && type >= 1 && type <= 3) return Settings(type, cmd, m);
            switch (cmd)
            {
                case 0x00: // Reset
                    acquiring = false;
                    spectra.Clear();
                    return Reply();
                case 0x01: // StandBy
                case 0x05: // CancelExposure
                    acquiring = false;
                    return Reply();
                case 0x02: // restart, so that new device properties take effect
                    Reboot();
                    return Reply();
                case 0x03: // parameters back to their defaults
                    foreach (Item item in parameters) item.Value = item.Default;
                    acquiring = false;
                    return Reply();
                case 0x04: Start(Int(m, 0), Kind.Light); return Reply();
                case 0x06: Start(1, Kind.Dark); return Reply();
                case 0x07: Start(1, Kind.Reference); return Reply();
                case 0x08: calibr[DarkSpectrum] = Stored(FactoryDark); return Reply();
                case 0x09: calibr[SensitivityCal] = Stored(FactorySensCal); return Reply();
                case 0x0B: // RestoreFactoryDevProps
                    for (int i = 0; i < properties.Length; i++) properties[i].Value = factoryProperties[i];
                    return Reply();
                case 0xFC: // SaveFactoryDevProps
                    factoryProperties = properties.Select(p => p.Value).ToArray();
                    return Reply();
                case 0xFF: // EnterBootloader: this stand-in has no bootloader
                    throw new DeviceError(0x0500);
                case 0x4000: // GetSpectrum
                    if (spectra.Count == 0) throw new DeviceError(0x0400);
                    return Reply(spectra.Dequeue());
                case 0x4003: return Reply(userData);
                case 0x4103: // SetUserData
                    if (m.Length - 4 > properties[20].Value) throw new DeviceError(0x0200);
                    userData = m.Skip(4).ToArray();
                    return Reply();
                case 0x4105: // SetDateTime: 0.1 ms since midnight, days since 1970
                    clock = new DateTime(1970, 1, 1).AddDays(Int(m, 1)).AddMilliseconds(Int(m, 0) / 10.0);
                    clockSetAt = Now;
                    return Reply();
            }
            if (cmd >= 0x4006 && cmd <= 0x400F)
                return Reply(calibr[cmd - 0x4006] ?? new byte[0]);
            if (cmd >= 0x4106 && cmd <= 0x410F)
            {
                int slot = cmd - 0x4106;
                // Factory slots take a passcode, which this stand-in cannot check: it knows none.
                if (slot <= FactorySensCal) throw new DeviceError(0x0600);
                byte[] data = m.Skip(4).ToArray();
                if (data.Length > 0 && (data.Length < 64 || data.Length != 64 + 4 * BitConverter.ToUInt16(data, 24)))
                    throw new DeviceError(0x0200);
                calibr[slot] = data.Length == 0 ? null : data;
                return Reply();
            }
            throw new DeviceError(0x0100);
        }

        byte[] Settings(int type, int cmd, byte[] m)
        {
            Item[] table = type == 1 ? parameters : type == 2 ? properties : measured;
            int action = cmd & 0x0F00, index = cmd & 0xFF;
            if (type == 3)
            {
                measured[0].Value = StatusWord();
                measured[1].Value = Item.F(Temperature);
                measured[3].Value = (int)(long)Now;
                measured[8].Value = Item.F(5.02f + (float)rnd.NextDouble() * 0.02f);
            }
            if (action == 0x0800) return Reply(table.Length); // number of items
            var reply = new MemoryStream();
            reply.Write(new byte[4], 0, 4);
            if ((cmd & 0x8000) != 0) // the field for all items at once
            {
                foreach (Item item in table) Field(reply, item, action);
                return reply.ToArray();
            }
            if (index >= table.Length) throw new DeviceError(0x0200);
            if (action == 0x0100)
            {
                // Device properties take a passcode, which this stand-in cannot check: it knows
                // none. Measured values cannot be set.
                if (type == 2) throw new DeviceError(0x0600);
                if (type == 3) throw new DeviceError(0x0500);
                int v = Int(m, 0);
                if (!table[index].Accepts(v)) throw new DeviceError(0x0200);
                table[index].Value = v;
                // A running acquisition goes on with the new settings, or stops if they cannot be
                // processed.
                if (acquiring)
                {
                    if (acqCount > 0) acqCount -= acqDone;
                    try { Start(acqCount, acqKind); }
                    catch (DeviceError) { acquiring = false; }
                }
                return Reply();
            }
            Field(reply, table[index], action);
            return reply.ToArray();
        }

        static void Field(Stream s, Item item, int action)
        {
            int n;
            switch (action)
            {
                case 0x0000: if (item.Type == Item.String) { Text(s, item.Text); return; } n = item.Value; break;
                case 0x0200: n = item.Min; break;
                case 0x0300: n = item.Max; break;
                case 0x0400: n = item.Default; break;
                case 0x0500: Text(s, item.Name); return;
                case 0x0600: Text(s, item.Unit); return;
                case 0x0700: n = item.Type; break;
                default: throw new DeviceError(0x0100);
            }
            s.Write(BitConverter.GetBytes(n), 0, 4);
        }

        static void Text(Stream s, string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text + "\0");
            s.Write(b, 0, b.Length);
        }

        static int Int(byte[] m, int i)
        {
            if (m.Length < 8 + 4 * i) throw new DeviceError(0x0200);
            return BitConverter.ToInt32(m, 4 + 4 * i);
        }

        static byte[] Reply(int value) => Reply(BitConverter.GetBytes(value));

        static byte[] Reply(byte[] data = null) => new byte[4].Concat(data ?? new byte[0]).ToArray();

        byte[] Stored(int slot) => calibr[slot] ?? throw new DeviceError(0x0A00);

        /// <summary>
        /// Status word: state in bits 0..7 (SpectrStatus), spectra in the buffer in bits 8..23.
        /// </summary>
        int StatusWord() => (!acquiring ? 0 : WaitsForTrigger ? 1 : 2) | (spectra.Count << 8);

        float Temperature => 24.5f + 0.4f * (float)Math.Sin(Now / 60000 * 2 * Math.PI);

        void Reboot()
        {
            acquiring = false;
            spectra.Clear();
            parameters[14].Value = 0; // SubtractDark is not kept in EEPROM
        }

        /// <summary>
        /// Starts count spectra (-1: continuously, keeping only the newest; -2: continuously,
        /// keeping all). With auto exposure the device picks exposure time and averaging itself.
        /// </summary>
        void Start(int count, Kind kind)
        {
            if (count == 0 || count < -2) throw new DeviceError(0x0200);
            if (kind == Kind.Light) CheckProcessing();
            if (kind == Kind.Light && AutoExposure)
            {
                double peak = Enumerable.Range(0, PixelCount).Max(p => Rate(Wavelength(p))) * (parameters[13].Value == 0 ? 1 : 4);
                int autoUs = parameters[10].Value;
                int us = (int)Math.Max(parameters[0].Min, Math.Min(Math.Min(parameters[0].Max, autoUs), 0.75 * (FullScale - 1000) / peak * 1000));
                parameters[0].Value = us;
                parameters[1].Value = Math.Max(1, Math.Min(parameters[1].Max, autoUs / us));
            }
            acquiring = true;
            acqKind = kind;
            acqCount = count;
            acqDone = 0;
            acqStart = Now;
            acqPeriod = Averaging * (ExposureUs / 1000.0 + ReadoutMs);
        }

        /// <summary>
        /// Puts the spectra completed since the start into the buffer.
        /// </summary>
        void Advance()
        {
            if (!acquiring || WaitsForTrigger) return;
            int due = (int)Math.Min((Now - acqStart) / acqPeriod, int.MaxValue);
            if (acqCount > 0 && due > acqCount) due = acqCount;
            if (due - acqDone > BufferSize) acqDone = due - BufferSize;
            while (acqDone < due)
            {
                acqDone++;
                byte[] s = Measure(acqKind, acqStart + acqDone * acqPeriod);
                if (acqKind == Kind.Dark) calibr[DarkSpectrum] = s;
                if (acqKind == Kind.Reference) calibr[RefSpectrum] = s;
                if (acqCount == -1) spectra.Clear();
                if (spectra.Count == BufferSize) spectra.Dequeue();
                spectra.Enqueue(s);
            }
            if (acqCount > 0 && acqDone >= acqCount) acquiring = false;
        }

        /// <summary>
        /// Refuses a start whose intensity unit or dark subtraction needs a calibration spectrum
        /// that is missing or does not fit (the spectrum processing errors 0x0B01..0x0B04).
        /// </summary>
        void CheckProcessing()
        {
            int unit = IntensityUnit;
            if (SubtractDark || (unit >= 2 && unit <= 4)) Check(DarkSpectrum, 0x0B02);
            if (unit >= 2 && unit <= 4) Check(RefSpectrum, 0x0B03);
            if (unit == 5) Check(SensitivityCal, 0x0B04);
        }

        void Check(int slot, int missing)
        {
            if (calibr[slot] == null) throw new DeviceError(missing);
            if (BitConverter.ToUInt16(calibr[slot], 24) != PixelCount) throw new DeviceError(0x0B01);
        }

        float[] Values(int slot) => calibr[slot] == null || BitConverter.ToUInt16(calibr[slot], 24) != PixelCount ? null : Enumerable.Range(0, PixelCount).Select(p => BitConverter.ToSingle(calibr[slot], 64 + 4 * p)).ToArray();

        /// <summary>
        /// Wavelength of a pixel from the polynomial in the device properties.
        /// </summary>
        double Wavelength(int p)
        {
            float c0 = Item.F(properties[28].Value), c1 = Item.F(properties[29].Value), c2 = Item.F(properties[30].Value), c3 = Item.F(properties[31].Value);
            return c0 + (c1 + (c2 + c3 * p) * p) * p;
        }

        /// <summary>
        /// Light on the sensor in counts per ms: a broad lamp and a narrow line.
        /// </summary>
        static double Rate(double nm) => 250 * Math.Exp(-0.5 * Math.Pow((nm - 560) / 70, 2)) + 450 * Math.Exp(-0.5 * Math.Pow((nm - 650) / 2, 2));

        static double Offset(int p) => 1000 + 15 * Math.Sin(p * 0.7);

        double Gauss() => Math.Sqrt(-2 * Math.Log(1 - rnd.NextDouble())) * Math.Cos(2 * Math.PI * rnd.NextDouble());

        /// <summary>
        /// Takes one spectrum with the current settings, processed into the intensity unit (dark
        /// and reference spectra stay in counts), and encodes it with its header.
        /// </summary>
        byte[] Measure(Kind kind, double at)
        {
            int n = PixelCount, avg = Averaging, unit = kind == Kind.Light ? IntensityUnit : 0;
            double ms = ExposureUs / 1000.0, gain = parameters[13].Value == 0 ? 1 : 4, max = 0;
            var v = new float[n];
            for (int p = 0; p < n; p++)
            {
                double light = kind == Kind.Dark ? 0 : Rate(Wavelength(p)) * ms * gain;
                double level = Math.Min(Offset(p) + 0.05 * ms + light, FullScale);
                max = Math.Max(max, level);
                v[p] = (float)Math.Max(0, Math.Min(FullScale, level + Gauss() * Math.Sqrt(ReadNoise * ReadNoise + light / avg) / Math.Sqrt(avg)));
            }
            bool subtract = kind == Kind.Light && SubtractDark;
            float[] dark = Values(DarkSpectrum), reference = Values(RefSpectrum), sens = Values(SensitivityCal), standard = Values(ReflectionStandard);
            string unitText = new[] { "counts", "counts/ms", "%", "%", "AU", "" }[unit];
            if (unit == 5) unitText = Unpack(calibr[SensitivityCal])[1];
            for (int p = 0; p < n && kind == Kind.Light; p++)
            {
                double d = (subtract || (unit >= 2 && unit <= 4)) && dark != null ? dark[p] : 0;
                double t = reference != null && Math.Abs(reference[p] - d) > 1e-6 ? (v[p] - d) / (reference[p] - d) : 0;
                switch (unit)
                {
                    case 0: v[p] = (float)(v[p] - d); break;
                    case 1: v[p] = (float)((v[p] - d) / ms); break;
                    case 2: v[p] = (float)(100 * t); break;
                    case 3: v[p] = (float)(100 * t * (standard == null ? 1 : standard[p] / (Unpack(calibr[ReflectionStandard])[1] == "%" ? 100 : 1))); break;
                    case 4: v[p] = (float)(t > 0 ? -Math.Log10(t) : 0); break;
                    case 5: v[p] = (float)(sens == null ? 0 : (v[p] - d) / ms / sens[p]); break;
                }
            }
            int exposureSettings = (kind == Kind.Light && AutoExposure ? 1 : 0) | (subtract ? 2 : 0);
            return Encode(v, (float)(max / FullScale), exposureSettings, unit | (subtract ? 0x10 : 0), unitText,
                subtract && dark != null ? dark.Average() : (float)Offset(0), at);
        }

        /// <summary>
        /// A spectrum as the device stores and sends it: the 64-byte header of
        /// GalsafenLinkSpectrometer.SpectrumHeader, then one float per pixel.
        /// </summary>
        byte[] Encode(float[] values, float load, int exposureSettings, int processing, string unit, float darkAvg, double at = -1)
        {
            DateTime t = clock.AddMilliseconds((at < 0 ? Now : at) - clockSetAt);
            var s = new MemoryStream();
            var w = new BinaryWriter(s);
            w.Write((uint)ExposureUs);
            w.Write((uint)Averaging);
            w.Write((uint)(t.TimeOfDay.TotalMilliseconds * 10));
            w.Write((uint)(t.Date - new DateTime(1970, 1, 1)).TotalDays);
            w.Write(load);
            w.Write(Temperature);
            w.Write((ushort)values.Length);
            w.Write((byte)0); // DataFormat
            w.Write((byte)0); // VersionNumber
            w.Write((ushort)exposureSettings);
            w.Write((ushort)processing);
            var name = new byte[24];
            byte[] text = Encoding.ASCII.GetBytes("\0" + unit + "\0");
            Array.Copy(text, name, Math.Min(text.Length, 23));
            w.Write(name);
            w.Write(darkAvg);
            w.Write((float)(ReadNoise / Math.Sqrt(Averaging)));
            foreach (float f in values) w.Write(f);
            return s.ToArray();
        }

        /// <summary>
        /// Name, unit and sample of a stored spectrum.
        /// </summary>
        static string[] Unpack(byte[] spectrum) => (Encoding.ASCII.GetString(spectrum, 32, 24) + "\0\0").Split('\0');
    }
}
