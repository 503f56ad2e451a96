// Stand-in for the Ocean Optics OBP (Ocean Binary Protocol, first version) spectrometer driver,
// which is not part of this source: the program names the class (device picture) but no file
// shows its protocol. It is abstract: no such device is ever made, so the device search skips it
// and the program's checks for it stay false.
namespace DeviceClasses
{
    public abstract class OceanObpSpectrometer : Spectrometer
    {
    }
}
