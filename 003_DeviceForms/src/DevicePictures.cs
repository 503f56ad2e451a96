/*
 * Picks a PNG embedded in this assembly for a device, choosing by its runtime type and, for two
 * types, by its name or path, and can redraw that picture stretched into a new bitmap of a
 * requested size.
 */
using System.Drawing.Drawing2D;
using DeviceClasses;

namespace DeviceForms
{
	public class DevicePictures
	{
		public static Image? GetImage(Device device, int Width, int Height)
		{
			Bitmap bitmap = new Bitmap(Width, Height);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
				// The source picture is disposed once drawn; only the new bitmap is returned.
				using (Image? source = GetImage(device))
					graphics.DrawImage(source, new Rectangle(0, 0, Width, Height));
			}

			return bitmap;
		}

		public static Image? GetImage(Device device)
		{
			// Used when no branch below matches.
			string resName = "SimulatedSpectrometer";
			// Exact type comparison, so a subclass skips this branch, unlike the is checks further
			// down.
			if (device.GetType() == typeof(GalsafenLinkSpectrometer))
			{
				if (((GalsafenLinkSpectrometer)device).DeviceName == "Siena") resName = "Siena";

				else if (((GalsafenLinkSpectrometer)device).DeviceName == "Nylis") resName = "Nylis";
				
				else resName = "Aris1";
			}

			else if (device.GetType() == typeof(QseriesSpectrometer))
			{
				if (((QseriesSpectrometer)device).DevicePath.StartsWith("\\\\?\\usb#vid_354f", StringComparison.InvariantCultureIgnoreCase)) resName = "Aris2";
				
				else resName = "Qwave";
			}

			else if (device is OceanOoiSpectrometer) resName = "OceanOpticsUSB4000";

			else if (device is OceanObpSpectrometer) resName = "OceanOpticsSTS";

			else if (device is OceanObp2Spectrometer) resName = "OceanSR";

			else if (device is SekonicSpectrometer) resName = "Sekonic";

			else if (device is CombinedSpectrometer) resName = "CombinedSpectrometer";

			// For example, resName "Siena" gives "DeviceForms.DevicePictures.Siena.png".
			Stream? s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("DeviceForms.DevicePictures." + resName + ".png");
			if (s == null) return null;

			// The stream stays open because Image.FromStream needs it for the image's lifetime.
			return Image.FromStream(s);
		}
	}
}
