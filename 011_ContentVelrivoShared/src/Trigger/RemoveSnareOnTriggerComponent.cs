using Content.Shared.Trigger.Components.Effects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Trigger;

/// <summary>
/// Removes SnareComponent from a specified target or user when triggered.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class RemoveSnareOnTriggerComponent : BaseXOnTriggerComponent;
