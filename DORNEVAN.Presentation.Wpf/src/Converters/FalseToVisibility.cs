/*
 * Which hidden state false maps to; Hidden keeps layout space, Collapsed doesn't.
 */
namespace DORNEVAN.Presentation.Wpf.Converters;

public enum FalseToVisibility
{
    Hidden,
    Collapsed
}
