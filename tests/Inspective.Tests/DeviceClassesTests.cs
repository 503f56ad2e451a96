/*
 * Tests the device classes against the simulated spectrometer, against pseudo-terminal lines
 * played by a scripted responder, and against the GalsafenLink conversion methods. The simulated
 * tests open the single found device through OpenSimulated, which checks the status before and
 * after Open. They then take spectra through WaitForSpectrum and close the device. The serial
 * tests give JetiLine's port to a device; JetiLine answers each command read from the peer's
 * output. HeldJeti pauses its exposure task once, right after the first raw spectrum, so a test
 * can call StartExposure or TakeDarkSpectrum while that task is still running. The conversion test
 * sends a spectrum to the device format and back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DeviceClasses;
using Xunit;
using static Inspective.Tests.TestHelpers;

namespace Inspective.Tests
{
    public class DeviceClassesTests
    {
        /// <summary>
        /// Single throws unless FindDevices returns exactly one device. The status checks show that
        /// a device just found is NotConnected and that Open leaves it Idle.
        /// </summary>
        static Spectrometer OpenSimulated()
        {
            Spectrometer spectr = SimulatedSpectrometer.FindDevices().Single();
            Assert.True(spectr is ISimulatedDevice);
            Assert.Equal(SpectrStatus.NotConnected, spectr.GetStatus());
            spectr.Open();
            Assert.Equal(SpectrStatus.Idle, spectr.GetStatus());
            return spectr;
        }

        [Fact]
        public void SimulatedSpectrometerAveragesASpectrumWithItsPeak()
        {
            Spectrometer spectr = OpenSimulated();
            spectr.ExposureTime = 0.02f;
            spectr.Averaging = 3;
            // Here one spectrum is asked for, so the status returns to Idle once it has been read.
            // The tests that pass -1 read several spectra and end the run with CancelExposure.
            spectr.StartExposure(1);
            Assert.Equal(SpectrStatus.TakingSpectrum, spectr.GetStatus());
            SpectrumData spd = WaitForSpectrum(spectr);

            Assert.Equal(SpectrStatus.Idle, spectr.GetStatus());
            Assert.Equal(3, spd.Averaging);
            Assert.Equal(0.02f, spd.ExposureTime);
            Assert.Equal(spectr.PixelCount, spd.PixelCount);
            // IndexOf of the maximum gives the first pixel holding the largest value.
            int peak = Array.IndexOf(spd.Values, spd.Values.Max());
            // The peak value checked next is expected near 0.02 × 300000 = 6000 counts; averaging
            // 3 keeps it there rather than at 18000.
            Assert.InRange(peak, 880, 940);
            // The peak scales with the exposure time: 0.02 s * 300000 counts/s, averaged, not summed.
            Assert.InRange(spd.Values[peak], 5500, 7000);
            // The one spectrum has been read, so reading again with none pending throws.
            Assert.Throws<InvalidOperationException>(() => spectr.GetSpectrumData());
            spectr.Close();
        }

        [Fact]
        public void SimulatedSpectrometerRefusesSettingsOutOfRange()
        {
            Spectrometer spectr = OpenSimulated();
            // A refused value must not change the setting: the exposure time stays at 0.1 s, the
            // value it has after opening.
            Assert.Throws<ArgumentOutOfRangeException>(() => spectr.ExposureTime = spectr.MaxExposureTime * 2);
            Assert.Throws<ArgumentOutOfRangeException>(() => spectr.Averaging = 0);
            Assert.Equal(0.1f, spectr.ExposureTime);
            spectr.Close();
        }

        [Fact]
        public void SimulatedSpectrometerAutoExposureBringsThePeakNearFullScale()
        {
            Spectrometer spectr = OpenSimulated();
            // The cast throws InvalidCastException if the simulated device does not implement
            // IAutoExposure.
            var auto = (IAutoExposure)spectr;
            auto.AutoExposureTime = 0.3f;
            auto.AutoExposure = true;
            spectr.StartExposure(-1);
            // While the exposure is chosen automatically, it cannot be set by hand.
            Assert.Throws<InvalidOperationException>(() => spectr.ExposureTime = 0.05f);
            // The first spectrum is discarded; only the second one's settings and load level are
            // checked.
            SpectrumData spd = WaitForSpectrum(spectr);
            spd = WaitForSpectrum(spectr);
            spectr.CancelExposure();

            // The AND keeps only the AutoExposure flag, so other flags in ExposureSettings do not
            // affect the check.
            Assert.Equal(ExposureSettings.AutoExposure, spd.ExposureSettings & ExposureSettings.AutoExposure);
            Assert.InRange(spd.LoadLevel, 0.6f, 1f);
            // The automatic choice must have moved the exposure away from the 0.1 s it had after
            // opening.
            Assert.NotEqual(0.1f, spectr.ExposureTime);
            spectr.Close();
        }

        [Fact]
        public async Task ALineDeviceOnASerialPathWhereNothingAnswersFailsToOpen()
        {
            // A pseudo-terminal that never answers (socat's side is the test's own standard input),
            // as a manual configuration may name one.
            using (var silent = new PseudoTerminal("COM" + Process.GetCurrentProcess().Id + "silent", "-"))
            {
                var jeti = new JetiSpectrometer(silent.Port, 115200);
                // Open runs on a pool thread, and Record.Exception returns what it throws instead
                // of letting it escape.
                Task<Exception> open = Task.Run(() => Record.Exception(jeti.Open));
                // If Open hangs, the 10 s delay wins and the assertion fails instead of the test
                // blocking for ever.
                Assert.Same(open, await Task.WhenAny(open, Task.Delay(10000)));
                Assert.IsType<CommunicationException>(await open);
                Assert.False(jeti.IsOpen);
            }
        }

        [Fact]
        public void ADeviceFoundTwiceIsOneDevice()
        {
            // Two separate searches must yield devices that are equal and hash alike. Distinct
            // uses Equals and GetHashCode, so it leaves one.
            Spectrometer[] found = SimulatedSpectrometer.FindDevices().Concat(SimulatedSpectrometer.FindDevices()).ToArray();
            Assert.Equal(found[0], found[1]);
            Assert.Single(found.Distinct());
        }

        [Fact]
        public void AHexSettingWithoutLimitsTakesAnyValue()
        {
            // No limits read from the device: the item's own defaults, and the marker min 1, max 0.
            var item = new GalsafenLinkSettingsItem { Type = (int)SettingsDataType.Hex };
            // Before any limits are set, the item's own defaults accept 0x100.
            Assert.True(item.SetValue("00000100"));
            item.SetMinMaxDefFromFourBytes(1, 0, 0);
            // 0xFFFF is accepted although it is above the max of 0, because min 1 with max 0 means
            // no limits.
            Assert.True(item.SetValue("0000FFFF"));
            Assert.Equal("0000FFFF", item.Value);
            var settingsItem = new SettingsItem { Type = (int)SettingsDataType.Hex };
            // The base SettingsItem follows the same rule, and ValueAsFourBytes reads the hex text
            // back as 0x100 = 256.
            settingsItem.SetMinMaxDefFromFourBytes(1, 0, 0);
            Assert.True(settingsItem.SetValue("00000100"));
            Assert.Equal(0x100, settingsItem.ValueAsFourBytes);
            // Limits that are there still hold.
            item.SetMinMaxDefFromFourBytes(0, 0xFFFF, 0);
            // 0x10000 = 65536 is one above the max 0xFFFF and is refused.
            Assert.False(item.SetValue("00010000"));
        }

        /// <summary>
        /// An SDCM device played on the other side of a pseudo-terminal: 4 pixels, 3000 counts in
        /// a light spectrum and 100 in a dark one.
        /// </summary>
        class JetiLine : PseudoTerminal
        {
            /// <summary>
            /// The constructor starts Answer on a pool task, which runs until the peer's output
            /// stream ends.
            /// </summary>
            public JetiLine() : base("COM" + Process.GetCurrentProcess().Id + "jeti", "-") { Task.Run(Answer); }

            /// <summary>
            /// Keys are the exact command texts without the closing '\r'. A command that is neither
            /// listed nor a measurement throws KeyNotFoundException inside Answer, and the line
            /// then stops answering.
            /// </summary>
            static readonly Dictionary<string, string> answers = new Dictionary<string, string>
            {
                ["*IDN?"] = "SDCM", ["*PARA:SERN?"] = "1", ["*vers?"] = "SDCM version 1.0.0", ["*para:pixel?"] = "4",
                ["*para:fit0?"] = "400", ["*para:fit1?"] = "1", ["*para:fit2?"] = "0", ["*para:fit3?"] = "0",
            };

            void Answer()
            {
                // The peer's standard output carries what the device side writes; its standard
                // input takes the replies back.
                Stream from = Peer.StandardOutput.BaseStream, to = Peer.StandardInput.BaseStream;
                var line = new StringBuilder();
                // ReadByte returns -1 at the end of the stream, which ends the loop.
                for (int b; (b = from.ReadByte()) >= 0;)
                {
                    // Bytes are collected until a carriage return; any other byte, a line feed
                    // too, becomes part of the command text.
                    if (b != '\r') { line.Append((char)b); continue; }
                    string cmd = line.ToString();
                    line.Clear();
                    // A measurement: acknowledged, then 0x07, the byte count and the pixels.
                    int counts = cmd.StartsWith("*meas:dark") ? 100 : 3000;
                    // The 8 is the byte count: 4 pixels × 2 bytes of a short each, so a
                    // measurement reply is 12 bytes long.
                    byte[] reply = cmd.StartsWith("*meas:")
                        ? new byte[] { 6, 7, 8, 0 }.Concat(Enumerable.Repeat(BitConverter.GetBytes((short)counts), 4).SelectMany(p => p)).ToArray()
                        : Encoding.ASCII.GetBytes(answers[cmd] + "\r");
                    to.Write(reply, 0, reply.Length);
                    // Flush pushes the reply to the peer at once, so the device is not left
                    // waiting on a buffered reply.
                    to.Flush();
                }
            }
        }

        /// <summary>
        /// Holds its exposure task once, when a spectrum has been read and the line is free again
        /// (as a slow thread may stop there), until Release is set.
        /// </summary>
        class HeldJeti : JetiSpectrometer
        {
            /// <summary>
            /// Held tells the test that the task has paused; Release lets the task go on.
            /// </summary>
            public readonly ManualResetEventSlim Held = new ManualResetEventSlim(), Release = new ManualResetEventSlim();
            /// <summary>
            /// Starts at 1, so the task pauses only on its first pass.
            /// </summary>
            int hold = 1;
            public HeldJeti(string port) : base(port) { }

            protected override void TakeSpectrumRaw()
            {
                base.TakeSpectrumRaw();
                // Exchange sets 0 and returns the old value atomically, so only one call ever sees
                // 1, even with two exposure tasks overlapping.
                if (Interlocked.Exchange(ref hold, 0) == 1)
                {
                    Held.Set();
                    // Waits with no timeout, until the test sets Release.
                    Release.Wait();
                }
            }
        }

        [Fact]
        public void AJetiRunStartedWhileTheCancelledTaskIsEndingKeepsRunningAndStops()
        {
            using (var line = new JetiLine())
            {
                var jeti = new HeldJeti(line.Port);
                jeti.Open();
                jeti.StartExposure(-1);
                // This fails if the first spectrum has not been read within 10 s.
                Assert.True(jeti.Held.Wait(10000));
                // The first task is still in its spectrum when the second run cancels it and starts.
                jeti.StartExposure(-1);
                // Releasing lets the cancelled first task finish while the second run is already
                // going.
                jeti.Release.Set();
                // Three light spectra of 3000 counts show that the second run goes on after the
                // first task has ended.
                for (int i = 0; i < 3; i++)
                    Assert.Equal(3000, WaitForSpectrum(jeti).Values[0]);
                jeti.CancelExposure();
                // CancelExposure must leave the device Idle by the time it returns.
                Assert.Equal(SpectrStatus.Idle, jeti.GetStatus());
                jeti.Close();
            }
        }

        [Fact]
        public void AJetiDarkSpectrumTakenDuringARunIsMeasuredDark()
        {
            using (var line = new JetiLine())
            {
                var jeti = new HeldJeti(line.Port);
                jeti.Open();
                jeti.StartExposure(-1);
                // A light spectrum has been read and is still on its way when Take Dark comes.
                Assert.True(jeti.Held.Wait(10000));
                // Asked for while the light task is held with its spectrum already read.
                jeti.TakeDarkSpectrum();
                jeti.Release.Set();
                // The next spectrum delivered is the dark one of 100 counts, not the held light
                // one of 3000.
                Assert.Equal(100, WaitForSpectrum(jeti).Values[0]);
                // The dark spectrum is also stored as the device's dark calibration spectrum.
                Assert.Equal(100, jeti.ReadCalibrSpectrum(GalsafenLinkSpectrometer.CalibrSpectra.DarkSpectrum).Values[0]);
                // The run does not resume after the dark spectrum: the device is Idle.
                Assert.Equal(SpectrStatus.Idle, jeti.GetStatus());
                jeti.Close();
            }
        }

        /// <summary>
        /// Gives the tests the spectrum conversion of the GalsafenLink protocol; the serial path is
        /// never opened.
        /// </summary>
        class GalsafenLinkConversion : GalsafenLinkSpectrometer
        {
            public GalsafenLinkConversion() : base("COM99") { }
            /// <summary>
            /// These wrappers make the protected conversion methods callable from the tests.
            /// </summary>
            public byte[] ToDevice(SpectrumData spd) => ConvertSpectrumToDevice(spd);
            public SpectrumData FromDevice(byte[] buf, int len) => ConvertSpectrumFromDevice(buf, len);
        }

        [Fact]
        public void GalsafenLinkSpectrumConversionRoundTrips()
        {
            // The values mix a fraction, a negative number and a large number, and every other
            // field is set, so the check covers each field the conversion carries.
            var spd = new SpectrumData
            {
                Values = new float[] { 1.5f, -2f, 30000f },
                Averaging = 7,
                TimeStamp = new DateTime(2024, 5, 6, 7, 8, 9, 123),
                SensorTemperature = 24.5f,
                ExposureTime = 0.0125f,
                LoadLevel = 0.75f,
                ExposureSettings = ExposureSettings.AutoExposure,
                Name = "Lamp",
                IntensityUnit = "counts",
                Sample = "S1",
                AppliedProcessing = SpectrumData.ProcessingValues.DarkSpectrum_Subtracted | SpectrumData.ProcessingValues.IntensityUnit_CountsPerMs,
                DarkAvg = 12.25f,
                ReadoutNoise = 3.5f,
            };
            var conv = new GalsafenLinkConversion();
            byte[] message = conv.ToDevice(spd);
            // A device reply starts with its 4-byte status word.
            byte[] reply = new byte[4 + message.Length];
            // The message is copied after 4 zero bytes, which stand in the place of the status
            // word. The len argument then counts the whole reply.
            message.CopyTo(reply, 4);
            SpectrumData back = conv.FromDevice(reply, reply.Length);

            Assert.Equal(spd.Values, back.Values);
            Assert.Equal(spd.Averaging, back.Averaging);
            Assert.Equal(spd.TimeStamp, back.TimeStamp);
            // The exposure time is compared to 6 decimal places, so a small rounding in the
            // conversion still passes.
            Assert.Equal(spd.ExposureTime, back.ExposureTime, 6);
            // The fields are grouped into object arrays; each pair is compared with Equals on the
            // boxed values.
            Assert.Equal(new object[] { spd.SensorTemperature, spd.LoadLevel, spd.ExposureSettings, spd.AppliedProcessing, spd.DarkAvg, spd.ReadoutNoise },
                new object[] { back.SensorTemperature, back.LoadLevel, back.ExposureSettings, back.AppliedProcessing, back.DarkAvg, back.ReadoutNoise });
            Assert.Equal(new[] { "Lamp", "counts", "S1" }, new[] { back.Name, back.IntensityUnit, back.Sample });

            // A reply cut short inside the values is refused.
            Assert.Throws<CommunicationException>(() => conv.FromDevice(reply, reply.Length - 4));
        }
    }
}
