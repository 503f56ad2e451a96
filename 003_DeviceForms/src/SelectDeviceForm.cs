using System.Reflection;
using DeviceClasses;

namespace DeviceForms
{
	/// <summary>
	/// Lists the devices that the static FindDevices() of every device class derived from a base
	/// type finds, and lets the user pick one of them or configure a device by hand.
	/// </summary>
	public partial class SelectDeviceForm : Form
	{
		private const string SerialInterface = "Serial (COM port)";

		private Type[] deviceTypes;
		private List<Device> foundDevices = new List<Device>();
		private bool searched;

		/// <summary>
		/// Takes every non-abstract class of the DeviceClasses assembly that is assignable to
		/// baseType. The manual configuration offers those that can be built from a device path.
		/// </summary>
		public SelectDeviceForm(Type baseType)
		{
			InitializeComponent();
			deviceTypes = typeof(Device).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t)).ToArray();
			foreach (Type t in deviceTypes)
			{
				if (t.GetConstructor(new[] { typeof(string) }) != null) deviceTypeComboBox.Items.Add(t.Name);
			}
			interfaceTypeComboBox.Items.AddRange(new object[] { "USB", SerialInterface });
		}

		/// <summary>
		/// The device chosen by SearchDevices or by the user; it is not opened yet.
		/// </summary>
		public Device SelectedDevice { get; private set; }

		/// <summary>
		/// Class name of the manually configured device.
		/// </summary>
		public string ManualConfigDeviceType
		{
			get => deviceTypeComboBox.Text;
			set => deviceTypeComboBox.SelectedItem = value;
		}

		/// <summary>
		/// "USB" or "Serial (COM port)"; only a serial device is given the speed.
		/// </summary>
		public string ManualConfigInterfaceType
		{
			get => interfaceTypeComboBox.Text;
			set => interfaceTypeComboBox.SelectedItem = value;
		}

		public string ManualConfigDevicePath
		{
			get => devicePathTextBox.Text;
			set => devicePathTextBox.Text = value;
		}

		/// <summary>
		/// Baud rate of a serial device.
		/// </summary>
		public int ManualConfigSpeed
		{
			get => int.TryParse(speedComboBox.Text, out int speed) ? speed : 0;
			set => speedComboBox.Text = value.ToString();
		}

		/// <summary>
		/// Calls FindDevices() of every device class; a class that cannot search here (a missing
		/// driver, for example) is skipped. Returns true when exactly one device that is not
		/// simulated was found: it is then the SelectedDevice and may be opened without asking.
		/// Simulated devices are listed, but never chosen this way.
		/// </summary>
		public bool SearchDevices()
		{
			foundDevices.Clear();
			foreach (Type t in deviceTypes)
			{
				MethodInfo findDevices = t.GetMethod("FindDevices", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
				if (findDevices == null) continue;
				try
				{
					foundDevices.AddRange((Device[])findDevices.Invoke(null, null));
				}
				catch (Exception)
				{
				}
			}
			searched = true;

			Device[] realDevices = foundDevices.Where(d => !(d is ISimulatedDevice)).ToArray();
			SelectedDevice = realDevices.Length == 1 ? realDevices[0] : null;
			return SelectedDevice != null;
		}

		/// <summary>
		/// Shows the devices of the last search and enables the controls that fit.
		/// </summary>
		public void UpdateUI()
		{
			deviceListView.BeginUpdate();
			deviceListView.Items.Clear();
			foreach (Device d in foundDevices)
			{
				deviceListView.Items.Add(new ListViewItem(new[] { d.DeviceName, d.GetType().Name, d.SerialNumber, d.DevicePath }));
			}
			if (deviceListView.Items.Count > 0) deviceListView.Items[0].Selected = true;
			deviceListView.EndUpdate();
			anythingChanged(this, EventArgs.Empty);
		}

		private void SelectDeviceForm_Load(object sender, EventArgs e)
		{
			// The search is skipped before the dialog when it is always to be shown.
			if (!searched) SearchDevices();
			UpdateUI();
		}

		private void anythingChanged(object sender, EventArgs e)
		{
			speedComboBox.Enabled = ManualConfigInterfaceType == SerialInterface;
			okButton.Enabled = tabControl.SelectedTab == manualTabPage
				? deviceTypeComboBox.SelectedIndex >= 0 && interfaceTypeComboBox.SelectedIndex >= 0 && ManualConfigDevicePath != ""
				: deviceListView.SelectedIndices.Count > 0;
		}

		/// <summary>
		/// Builds the manually configured device with its (string path, int baud) constructor for a
		/// serial interface where the class has one, else with its (string path) constructor.
		/// </summary>
		private Device CreateManualDevice()
		{
			Type type = deviceTypes.First(t => t.Name == ManualConfigDeviceType);
			bool withSpeed = ManualConfigInterfaceType == SerialInterface && type.GetConstructor(new[] { typeof(string), typeof(int) }) != null;
			object[] args = withSpeed ? new object[] { ManualConfigDevicePath, ManualConfigSpeed } : new object[] { ManualConfigDevicePath };
			return (Device)Activator.CreateInstance(type, args);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			try
			{
				SelectedDevice = tabControl.SelectedTab == manualTabPage ? CreateManualDevice() : foundDevices[deviceListView.SelectedIndices[0]];
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				MessageBox.Show((ex is TargetInvocationException ? ex.InnerException : ex).Message, "Cannot create device", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void deviceListView_DoubleClick(object sender, EventArgs e)
		{
			if (okButton.Enabled) okButton.PerformClick();
		}
	}
}
