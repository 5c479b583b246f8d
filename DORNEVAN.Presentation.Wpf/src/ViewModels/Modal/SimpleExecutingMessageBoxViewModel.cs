/*
 * Message box whose button always yields ModalResult.Success.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels.Modal;

public class SimpleExecutingMessageBoxViewModel : AbstractExecutingMessageBoxViewModel
{
}
