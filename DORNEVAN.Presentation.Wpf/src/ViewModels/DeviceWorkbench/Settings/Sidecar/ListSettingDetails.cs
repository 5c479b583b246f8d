/*
 * Details for a setting shown as a range with a minimum, maximum and step, plus flags for ticks,
 * numbers and the current value. The presentation type is always MinMaxList.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class ListSettingDetails<TInt> : BaseSettingDetails where TInt : struct
	{
		public TInt ValueMin { get; }
		public TInt ValueMax { get; }
		public TInt ValueStep { get; }
		public bool ShowTicks { get; }
		public bool ShowNumbers { get; }
		public bool ShowCurrentValue { get; }

		/// <summary>
		/// Values are stored exactly as given, with no check that min is below max or that step is
		/// nonzero.
		/// </summary>
		public ListSettingDetails(
			ISettingsHelperConverter converter,
			TInt valueMin,
			TInt valueMax,
			TInt valueStep,
			bool ticks,
			bool numbers,
			bool currentValue
		) : base(PresentAsDataType.MinMaxList, converter)
		{
			ValueMin = valueMin;
			ValueMax = valueMax;
			ValueStep = valueStep;

			ShowTicks = ticks;
			ShowNumbers = numbers;
			ShowCurrentValue = currentValue;
		}
	}
}
