using Robust.Shared.GameStates;
using Content.Shared.Mobs;
using Robust.Shared.Analyzers;

namespace Content.Velrivo.Shared.Wraith.Banishment;

/// <summary>
/// Handles support for the Banishment Challenge - gives an entity extra lives.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class BanishmentComponent : Component
{
    [DataField, AutoNetworkedField]
    public int Lives;

    /// <summary>
    /// Not a data field or networked, so prototypes cannot set it and clients never see it.
    /// </summary>
    [ViewVariables]
    public int MaxLives;

    [DataField]
    public LocId? Popup;

    /// <summary>
    /// Entering this mob state spends one life.
    /// </summary>
    [DataField]
    public MobState MobStateTrigger = MobState.Dead;
}

[ByRefEvent]
public record struct BanishmentEvent(int Lives);

[ByRefEvent]
public record struct BanishmentDoneEvent;
