/*
 * Marks an entity as a massacre victim, holding who attacked it, the machete's component and the
 * closing sound; only the attacker is synced to clients through the generated state.
 */
using Content.Velrivo.Common.Antags;
using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.ViewVariables;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Slasher.Components;

[RegisterComponent, NetworkedComponent]
[AutoGenerateComponentState]
public sealed partial class SlasherMassacreVictimComponent : Component
{
    [ViewVariables] [AutoNetworkedField]
    public EntityUid? Attacker;

    /// <summary>
    /// Not an AutoNetworkedField, so this stays local to each side and is absent from client state.
    /// </summary>
    [ViewVariables]
    public SlasherMassacreMacheteComponent? WeaponComp;

    /// <summary>
    /// Rolloff factor 8 with a 10-unit max distance makes the sound fade quickly and stay audible
    /// only close by.
    /// </summary>
    [DataField]
    public SoundSpecifier MassacreFinale = new SoundPathSpecifier("/Audio/_Velrivo/Effects/Slasher/MassacreEnd.ogg")
    {
        Params = AudioParams.Default
            .WithRolloffFactor(8f)
            .WithMaxDistance(10f)
    };
}
