/*
 * Two-state working status: Default, or HasWork while work is present.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels;

public enum GlobalWorkingStatus
{
    Default,
    HasWork,
}
