// Stand-in for Gress.Percentage of the Gress progress library (outside code, not served here):
// only the members this program calls.
namespace Gress;

/// <summary>
/// A progress value in percent (0–100).
/// </summary>
public readonly record struct Percentage(double Value)
{
    /// <summary>
    /// The same progress as a fraction (0–1).
    /// </summary>
    public double Fraction => Value / 100.0;

    public static Percentage FromValue(double value) => new(value);

    public static Percentage FromFraction(double fraction) => new(fraction * 100.0);

    public override string ToString() => $"{Value:0.#}%";
}
