using Content.Shared.Actions;
using Robust.Shared.GameObjects;
namespace Content.Velrivo.Shared.Slasher;

/// <summary>
/// Raised on item action by slasher, corporealizes them.
/// </summary>
[ByRefEvent]
public sealed partial class SlasherCorporealizeEvent : InstantActionEvent;
