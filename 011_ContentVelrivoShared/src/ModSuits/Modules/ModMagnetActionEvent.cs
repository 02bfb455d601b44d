using Content.Shared.Actions;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
///     WorldTargetActionEvent for the magnet module.
/// </summary>
public sealed partial class ModMagnetActionEvent : WorldTargetActionEvent;
