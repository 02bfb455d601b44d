using System.Collections.Concurrent;

namespace Content.Host;

/// <summary>
/// The host thread's synchronization context: what an await resumes with is queued and runs in the tick loop on the
/// host's thread, between the systems' updates, as on the engine's game thread.
/// </summary>
public sealed class TickSynchronizationContext : SynchronizationContext
{
    private readonly ConcurrentQueue<(SendOrPostCallback Callback, object? State)> _posted = new();
    private int _operations;

    /// <summary>Something is queued, or an async void method (a command, a network handler) has not finished.</summary>
    public bool Busy => !_posted.IsEmpty || Volatile.Read(ref _operations) > 0;

    public override void Post(SendOrPostCallback d, object? state) => _posted.Enqueue((d, state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (Current == this)
        {
            d(state);
            return;
        }

        using var done = new ManualResetEventSlim();
        Post(_ => { try { d(state); } finally { done.Set(); } }, null);
        done.Wait();
    }

    public override SynchronizationContext CreateCopy() => this;

    public override void OperationStarted() => Interlocked.Increment(ref _operations);

    public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

    /// <summary>Runs what was queued before the call; what those post in turn waits for the next.</summary>
    public void RunPosted()
    {
        for (var count = _posted.Count; count > 0 && _posted.TryDequeue(out var item); count--)
            item.Callback(item.State);
    }
}
