using DeviceClasses;

namespace DeviceForms
{
	/// <summary>
	/// Shows the settings that a device reports, one name and value a row. The items are only
	/// read: a device hands them out as a fresh array and has no way to take them back.
	/// </summary>
	public partial class BasicDeviceSettingsForm : Form
	{
		public BasicDeviceSettingsForm(DeviceSettingsItem[] items)
		{
			InitializeComponent();
			foreach (DeviceSettingsItem item in items)
			{
				settingsListView.Items.Add(new ListViewItem(new[] { item.Name, item.Value }));
			}
		}
	}
}
