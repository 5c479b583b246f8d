/*
 * Shows the workspace settings page and stops it from scrolling itself when a child asks to be
 * brought into view.
 */
using System.Windows;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;
using DORNEVAN.Reactive.Ui.Wpf;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench
{
    /// <summary>
    /// Представление для "Параметры рабочего пространства".
    /// </summary>
    public partial class SettingsView : ReactivePageView<SettingsViewModel>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public SettingsView(SettingsViewModel viewModel)
            : base(viewModel)
        {
            InitializeComponent();
        }

        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the event handled stops it bubbling to an enclosing ScrollViewer, which
            // would otherwise scroll to the focused element.
            e.Handled = true;
        }
    }
}
