/*
 * Loads a named embedded image, preferring the 16 or 22 pixel variant and otherwise falling back
 * to the 48 pixel one, and returns an independent bitmap scaled to the requested size.
 */
using System;
using System.Drawing;


namespace Icons
{
	public class Icons
	{
		public static Image GetIcon(String name, int size)
		{
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
			System.IO.Stream stream = null;
			if (size == 16)
			{
				stream = assembly.GetManifestResourceStream("Icons._16x16." + name);
			}
			else if (size == 22)
			{
				stream = assembly.GetManifestResourceStream("Icons._22x22." + name);
			}

			if (stream == null)
			{
				stream = assembly.GetManifestResourceStream("Icons._48x48." + name);
			}

			Bitmap bitmap;
			if (size == 48)
			{
				// A copy, as a bitmap read from a stream needs that stream for its lifetime.
				using (var source = new Bitmap(stream))
				{
					bitmap = new Bitmap(source);
				}
			}
			else
			{
				using (var source = new Bitmap(stream))
				{
					// For example, size 32 finds no 32 pixel resource, so the 48x48 image is
					// scaled to 32x32.
					bitmap = new Bitmap(source, new Size(size, size));
				}
			}

			stream.Dispose();

			return bitmap;
		}
	}
}
