/*
 * Per-entity settings for a suit module tied to a bag entity; only LinkedBag is sent to clients,
 * while the other fields come from prototype data.
 */
using Robust.Shared.Audio;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState(false)]
public sealed partial class ModPatientTransportComponent : Component
{
    [DataField]
    public bool RequireRestrained = false;

    /// <summary>
    /// Null while no bag is linked.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? LinkedBag;

    [DataField]
    public EntProtoId BagPrototype = "ModsuitHardlightBag";

    [DataField]
    public TimeSpan CaptureDelay = TimeSpan.FromSeconds(1.5);

    [DataField]
    public SoundSpecifier? Sound = new SoundPathSpecifier("/Audio/Weapons/egloves.ogg");
}
