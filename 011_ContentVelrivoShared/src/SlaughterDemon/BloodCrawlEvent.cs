using Content.Shared.Actions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.SlaughterDemon;

/// <summary>
/// Instant action event for a dummy action.
/// </summary>
[Serializable, NetSerializable]
public sealed partial class BloodCrawlEvent : InstantActionEvent;
