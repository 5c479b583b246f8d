/*
 * Shared details that present an unsigned integer of 8, 16, 32 or 64 bits as a String, each paired
 * with its matching converter.
 */
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.SettingConverters;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class StringUintSettingDetails : BaseSettingDetails
	{
		private static readonly StringUintSettingDetails string8SettingDetails = new StringUintSettingDetails(Uint8SettingsHelperConverter.Default);
		private static readonly StringUintSettingDetails string16SettingDetails = new StringUintSettingDetails(Uint16SettingsHelperConverter.Default);
		private static readonly StringUintSettingDetails string32SettingDetails = new StringUintSettingDetails(Uint32SettingsHelperConverter.Default);
		private static readonly StringUintSettingDetails string64SettingDetails = new StringUintSettingDetails(Uint64SettingsHelperConverter.Default);

		/// <summary>
		/// The constructor is protected, so outside code gets these only through the CreateUint
		/// methods or a subclass. Each CreateUint method returns one static instance rather than a
		/// new object, so every setting using it shares that instance.
		/// </summary>
		protected StringUintSettingDetails(ISettingsHelperConverter converter) : base(PresentAsDataType.String, converter)
		{
		}

		public static StringUintSettingDetails CreateUint8()
		{
			return string8SettingDetails;
		}

		public static StringUintSettingDetails CreateUint16()
		{
			return string16SettingDetails;
		}

		public static StringUintSettingDetails CreateUint32()
		{
			return string32SettingDetails;
		}

		public static StringUintSettingDetails CreateUint64()
		{
			return string64SettingDetails;
		}
	}
}
