using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModRecyclerModuleComponent : Component
{
    [DataField]
    public EntityWhitelist? Whitelist;

    /// <summary>
    /// Networked so the client can refer to the same action entity the server holds for
    /// UnloadAction.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? UnloadActionEntity;

    /// <summary>
    /// Action for unloading trash
    /// </summary>
    [DataField]
    public EntProtoId UnloadAction = "ActionModRecyclerUnload";

    /// <summary>
    /// Range for searching
    /// </summary>
    [DataField]
    public float Range = 1.2f;

    /// <summary>
    /// Speed for keeping garbage on mod suit
    /// </summary>
    [DataField]
    public float PullSpeed = 2.5f;

    /// <summary>
    /// Count of produced products
    /// </summary>
    [DataField, AutoNetworkedField]
    public int Products;

    /// <summary>
    /// Entity to spawn when load is max
    /// </summary>
    [DataField]
    public EntProtoId? Product;

    /// <summary>
    /// Sound for eating garbage
    /// </summary>
    [DataField]
    public SoundSpecifier Sound =  new SoundPathSpecifier("/Audio/Effects/trashbag1.ogg");

    /// <summary>
    /// Materials collected by methodology
    /// </summary>
    [DataField, AutoNetworkedField]
    public Dictionary<string, int> Materials = new ();

    /// <summary>
    /// Interval for collecting materials to make loaded products
    /// </summary>
    [DataField]
    public TimeSpan Interval = TimeSpan.FromSeconds(0.25);

    /// <summary>
    /// Runtime-only timestamp paired with Interval. It is neither a data field nor auto-networked,
    /// so it is not saved with the entity and the client never receives the server's value.
    /// </summary>
    [ViewVariables]
    public TimeSpan NextCollect;

    [DataField]
    public float CatchDistance = 0.3f;
}
