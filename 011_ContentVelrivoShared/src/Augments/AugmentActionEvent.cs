using Content.Shared.Actions;
namespace Content.Velrivo.Shared.Augments;

/// <summary>
/// Raised when an action is called.
/// </summary>
public sealed partial class AugmentActionEvent : InstantActionEvent { }
