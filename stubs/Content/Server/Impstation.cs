// Stand-in for another fork's server thaven moods: Content.Server._Impstation.Thaven. Nothing is sent; each notice is recorded and logged.
using Content.Shared._Impstation.Thaven.Components;

namespace Content.Server._Impstation.Thaven;

public sealed class ThavenMoodsSystem : EntitySystem
{
    /// <summary>Every thaven told that its moods changed, in order.</summary>
    public readonly List<EntityUid> Notified = new();

    public void NotifyMoodChange(Entity<ThavenMoodsComponent> ent)
    {
        Notified.Add(ent.Owner);
        Log.Info($"{ToPrettyString(ent.Owner)}: moods updated");
    }
}
