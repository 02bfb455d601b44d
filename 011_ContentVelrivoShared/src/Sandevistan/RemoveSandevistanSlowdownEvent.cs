using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Sandevistan;

/// <summary>
/// Sender's unique Id is sent as "Source"
/// </summary>
[ByRefEvent]
public record struct RemoveSandevistanSlowdownEvent(EntityUid Source);
