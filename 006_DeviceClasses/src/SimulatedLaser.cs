/*
 * Simulates a temperature-controlled laser in memory, so code for light sources, temperature
 * controllers and thermometers can run without hardware. Open fills in fixed values for
 * wavelength, maximum power and temperature limits, records the start time and waits 200 ms, while
 * Close only clears the open flag. The temperature stays at 25 °C: minimum, maximum and default
 * are equal, the target cannot be set, and the target is always reported as reached.
 */
using System;


namespace DeviceClasses
{
    // This class represents a TEC controlled, virtual laser used for unit testing and simulation
    public class SimulatedLaser : LightSource, ITemperatureController, IThermometer, ISimulatedDevice
    {
        public static SimulatedLaser[] FindDevices()
        {
            System.Collections.Generic.List<SimulatedLaser> result = new System.Collections.Generic.List<SimulatedLaser>();
            // Each call returns one new instance, so repeated calls give separate simulated
            // lasers, each with its own state.
            result.Add(new SimulatedLaser());
            return result.ToArray();
        }

        bool isOpen;
        string deviceName;
        string manufacturer;
        string serialNumber;
        /// <summary>
        /// These values are protected so a derived simulation can read or change them, but Open
        /// assigns them again on every call.
        /// </summary>
        protected float maxOutputPower;
        float wavelength;
        bool enabled;
        DateTime initTime;
        float outputPower;
        protected float minTemperature;
        protected float maxTemperature;
        protected float defaultTemperature;


        public SimulatedLaser()
        {
            manufacturer = "Example Photon Works";
            deviceName = "Simulated Laser";
            serialNumber = "000001";
            outputPowerUnit = "mW";
        }



        public override void Open()
        {
            // The laser changes wavelength with temperature, and after switching of the laser,
            // we can see, how wavelength changes with temperature over time. This might be also
            // interesting to emulate.
            wavelength = 500; // Some wavelength
            // Restarting the clock here makes TotalOperatingTime count from the most recent Open.
            initTime = DateTime.Now;

            // Hard coded some values that might be different for a certain class
            maxOutputPower = 150; //mW
            minTemperature = 25; //°C
            maxTemperature = 25; //°C
            defaultTemperature = 25; //°C
            isOpen = true;
            // Simulate delay
            System.Threading.Thread.Sleep(200);
        }

        public override void Close()
        {
            isOpen = false;
        }

        public override bool IsOpen
        {
            get { return isOpen; }
        }

        public override string DevicePath
        {
            get { return ""; }
        }

        public override string DeviceName
        {
            get { return deviceName; }
        }

        public override string Manufacturer
        {
            get { return manufacturer; }
        }

        public override string SerialNumber
        {
            get { return serialNumber; }
        }

        public override string ToString()
        {
            return deviceName;
        }

        // Note: from LightSource
        string outputPowerUnit = "mW";
        public override  string OutputPowerUnit { get => outputPowerUnit; }

        public override float MaxOutputPower
        {
            get  { return maxOutputPower; }
        }

        public override float Wavelength
        {
            get { return wavelength; }
        }

        public override bool Enabled
        {
            get
            {
                return enabled;
            }

            set
            {
                // Only the flag is stored; it does not affect OutputPower or any other state.
                enabled = value;
            }
        }

        public override TimeSpan TotalOperatingTime
        {
            get
            {
                // We need to make this up for the simulation...
                if (isOpen)
                {
                    // Operating time is the wall-clock time since the last Open, and it drops to
                    // zero while the laser is closed.
                    return (DateTime.Now - initTime);
                }
                else
                {
                    return TimeSpan.Zero;
                }
            }
        }

        public override float OutputPower
        {
            get
            {
                return outputPower;
            }

            set
            {
                // maxOutputPower is set only in Open, so any power above 0 is rejected before the
                // first Open; after that 0 to 150 mW inclusive is allowed, e.g. 150 passes and
                // 150.5 throws, and the limit is read through the virtual MaxOutputPower, so an
                // override changes it.
                if (value > MaxOutputPower || value < 0 ) throw new ArgumentException("Output power out of range");
                outputPower = value;
            }
        }

        public virtual float ActualTemperature
        {
            get
            {
                // We need to make this up for the simulation...
                return 25.0f;
            }
        }

        public virtual float TargetTemperature
        {
            get
            {
                // The target is always the default, and setting it throws, which matches
                // CanSetTargetTemperature returning false.
                return DefaultTemperature;
            }

            set
            {
                throw new ArgumentException("Cannot set target temperature");
            }
        }

        public virtual float MinTemperature
        {
            get
            {
                return minTemperature;
            }
        }

        public virtual float MaxTemperature
        {
            get
            {
                return maxTemperature;
            }
        }

        public virtual float DefaultTemperature
        {
            get
            {
                return defaultTemperature;
            }
        }

        public virtual bool CanSetTargetTemperature
        {
            get
            {
                return false;
            }
        }

        // Some stuff picked up from the original laser class
        public event EventHandler TargetTemperatureChanged;
        protected virtual void OnTargetTemperatureChanged()
        {
            // Raises the event with empty EventArgs, and only when a handler is attached.
            if (TargetTemperatureChanged != null)
            {
                TargetTemperatureChanged(this, new EventArgs());
            }
        }

        public virtual bool TemperatureControlEnabled
        {
            get
            {
                return true;
            }
            // The setter discards the value, so the getter keeps returning true.
            set
            {
                // We just pretend to work here
            }
        }

        public virtual bool TargetTemperatureReached
        {
            get
            {
                // Always pass
                return true;
            }
        }

    }
}
