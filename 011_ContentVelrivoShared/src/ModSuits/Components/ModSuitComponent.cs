using Content.Shared.Alert;
using Content.Shared.Inventory;
using Content.Velrivo.Shared.ModSuits.Systems;
using Robust.Shared.Audio;
using Robust.Shared.Containers;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Components;

/// <summary>
/// The suit body: its theme, the parts it deploys onto the wearer, the modules it holds, the core
/// slot that powers it, and where it stands between inactive and active.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState, AutoGenerateComponentPause]
[Access(typeof(ModSuitSystem))]
public sealed partial class ModSuitComponent : Component
{
    [DataField(required: true)]
    public ProtoId<ModThemePrototype> Theme;

    [DataField, AutoNetworkedField]
    public ModSuitState State = ModSuitState.Inactive;

    [DataField, AutoNetworkedField]
    public EntityUid? Wearer;

    /// <summary>
    /// Inventory slot id to the part spawned for it. Slots seal in this order.
    /// </summary>
    [DataField]
    public Dictionary<string, EntProtoId> Parts = new();

    [DataField, AutoNetworkedField]
    public Dictionary<string, EntityUid> PartEntities = new();

    [DataField]
    public string PartsContainerId = "mod-parts";

    [ViewVariables]
    public Container PartsContainer = default!;

    [DataField]
    public string ModulesContainerId = "mod-modules";

    [ViewVariables]
    public Container ModulesContainer = default!;

    /// <summary>
    /// Item slot holding the core, the suit's battery.
    /// </summary>
    [DataField]
    public string CoreSlotId = "mod-core";

    [DataField]
    public SlotFlags RequiredSlot = SlotFlags.OUTERCLOTHING;

    [DataField, AutoNetworkedField]
    public List<string> ActivationQueue = new();

    [DataField, AutoNetworkedField, AutoPausedField]
    public TimeSpan NextActivationStep;

    [DataField, AutoNetworkedField]
    public List<string> DeployQueue = new();

    [DataField, AutoNetworkedField]
    public bool DeployQueueRetracting;

    [DataField, AutoNetworkedField, AutoPausedField]
    public TimeSpan NextDeployStep;

    [DataField]
    public TimeSpan DeployStepTime = TimeSpan.FromSeconds(0.5);

    [DataField]
    public EntProtoId ActivateAction = "ActionModSuitActivate";

    [DataField, AutoNetworkedField]
    public EntityUid? ActivateActionEntity;

    [DataField]
    public EntProtoId DeployAction = "ActionModSuitDeploy";

    [DataField, AutoNetworkedField]
    public EntityUid? DeployActionEntity;

    [DataField, AutoNetworkedField]
    public bool Powered;

    [DataField]
    public ProtoId<AlertPrototype> PowerAlert = "ModSuitPower";

    /// <summary>
    /// How long someone other than the wearer takes to toggle the suit.
    /// </summary>
    [DataField]
    public TimeSpan OtherUserToggleTime = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Walk and sprint multiplier while the suit is active with an empty battery.
    /// </summary>
    [DataField]
    public float UnpoweredSpeedModifier = 0.5f;

    /// <summary>
    /// Modules spawned into the suit that can never be removed, after the theme's own.
    /// </summary>
    [DataField]
    public List<EntProtoId> InbuiltModules = new();

    [DataField]
    public List<EntProtoId> StartingModules = new();

    [DataField]
    public SoundSpecifier ActivateSound = new SoundPathSpecifier("/Audio/Mecha/nominal.ogg");

    [DataField]
    public SoundSpecifier DeactivateSound = new SoundPathSpecifier("/Audio/Mecha/mechmove03.ogg");

    [DataField]
    public SoundSpecifier SealBrokenSound = new SoundPathSpecifier("/Audio/Machines/airlock_deny.ogg");

    [DataField]
    public SoundSpecifier FailSound = new SoundPathSpecifier("/Audio/Machines/scanbuzz.ogg");

    [DataField]
    public SoundSpecifier ModuleInsertSound = new SoundPathSpecifier("/Audio/Items/screwdriver.ogg");

    [DataField]
    public SoundSpecifier ModuleRemoveSound = new SoundPathSpecifier("/Audio/Items/crowbar.ogg");
}
