using DORNEVAN.Mediator;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace DORNEVAN.Tests;

public class MediatorTests
{
    public sealed record Square(int Value) : IQuery<int>;

    public sealed class SquareHandler : IQueryHandler<Square, int>
    {
        public ValueTask<int> HandleAsync(Square request, CancellationToken ct = default) => ValueTask.FromResult(request.Value * request.Value);
    }

    public sealed record Ping(int Number) : INotification;

    private static ServiceProvider BuildProvider(Action<IServiceCollection> register)
    {
        var services = new ServiceCollection().AddSingleton<MediatorService>();
        register(services);
        return services.BuildServiceProvider();
    }

    [Fact]
    public async Task QueryReachesItsRegisteredHandlerAndReturnsItsAnswer()
    {
        using var provider = BuildProvider(s => s.AddQueryHandler<Square, int, SquareHandler, DefaultQueryBehavior<SquareHandler, Square, int>>());
        var mediator = provider.GetRequiredService<MediatorService>();

        var answer = await mediator.QueryAsync<Square, int, SquareHandler, DefaultQueryBehavior<SquareHandler, Square, int>>(new Square(7));

        Assert.Equal(49, answer);
    }

    [Fact]
    public async Task BufferedBrokerReplaysTheLastNotificationToALateSubscriber()
    {
        using var provider = BuildProvider(s => s.AddBufferedNotificationBroker<Ping>());
        var mediator = provider.GetRequiredService<MediatorService>();
        await mediator.PublishNotificationAsync(new Ping(1));
        await mediator.PublishNotificationAsync(new Ping(2));

        var received = new List<int>();
        using var subscription = mediator.ObserveNotifications<Ping>(p => received.Add(p.Number));
        await mediator.PublishNotificationAsync(new Ping(3));

        Assert.Equal([2, 3], received);
    }

    [Fact]
    public async Task DisposedSubscriptionGetsNothingMoreAndMayOutliveItsBroker()
    {
        var provider = BuildProvider(s => s.AddNotificationBroker<Ping>());
        var mediator = provider.GetRequiredService<MediatorService>();
        var received = new List<int>();
        var kept = mediator.ObserveNotifications<Ping>(p => received.Add(p.Number));
        var dropped = mediator.ObserveNotifications<Ping>(p => received.Add(-p.Number));

        dropped.Dispose();
        await mediator.PublishNotificationAsync(new Ping(1));
        provider.Dispose();
        kept.Dispose();

        Assert.Equal([1], received);
    }

    [Fact]
    public async Task SubscriberDisposingItselfInItsHandlerDoesNotCutOffLaterOnes()
    {
        using var provider = BuildProvider(s => s.AddNotificationBroker<Ping>());
        var mediator = provider.GetRequiredService<MediatorService>();
        var received = new List<string>();
        IDisposable? second = null;
        using var first = mediator.ObserveNotifications<Ping>(_ => received.Add("first"));
        second = mediator.ObserveNotifications<Ping>(_ => { received.Add("second"); second!.Dispose(); });
        using var third = mediator.ObserveNotifications<Ping>(_ => received.Add("third"));

        await mediator.PublishNotificationAsync(new Ping(1));

        Assert.Equal(["first", "second", "third"], received);
    }
}
