using Content.Shared.Alert;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Slasher;

public sealed partial class SlasherToggleFearMusicAlertEvent : BaseAlertEvent;

/// <summary>
///     This is sent to the actual slasher if it dies and successfully revived from FTL.
/// </summary>
[ByRefEvent]
public sealed class SlasherRevivedFromDeathEvent : EntityEventArgs;
