/*
 * Kind of navigation link: none, default version or export version.
 */
namespace DORNEVAN.Presentation.Wpf.ViewModels;

public enum NavigatingLinkType
{
    None,
    DefaultVersion,
    ExportVersion
}
