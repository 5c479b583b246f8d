// Stand-in for Gress.ProgressMuxer and its CreateMuxer extension of the Gress progress library
// (outside code, not served here): only the members this program calls.
namespace Gress;

/// <summary>
/// Combines several progress inputs into one target: the target gets the weighted mean of the
/// latest value of every input created so far.
/// </summary>
public sealed class ProgressMuxer
{
    private readonly IProgress<Percentage> target;
    private readonly object gate = new();
    private readonly List<Input> inputs = new();

    public ProgressMuxer(IProgress<Percentage> target) =>
        this.target = target ?? throw new ArgumentNullException(nameof(target));

    public IProgress<Percentage> CreateInput(double weight = 1.0)
    {
        if (weight <= 0) throw new ArgumentOutOfRangeException(nameof(weight), "Weight must be positive");
        var input = new Input(this, weight);
        lock (gate) inputs.Add(input);
        return input;
    }

    private void Update()
    {
        Percentage combined;
        lock (gate)
        {
            var totalWeight = inputs.Sum(i => i.Weight);
            combined = Percentage.FromFraction(inputs.Sum(i => i.Weight * i.Current.Fraction) / totalWeight);
        }
        target.Report(combined);
    }

    private sealed class Input(ProgressMuxer owner, double weight) : IProgress<Percentage>
    {
        public double Weight { get; } = weight;
        public Percentage Current { get; private set; }

        public void Report(Percentage value)
        {
            lock (owner.gate) Current = value;
            owner.Update();
        }
    }
}

public static class ProgressExtensions
{
    public static ProgressMuxer CreateMuxer(this IProgress<Percentage> progress) => new(progress);
}
