using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Analyzers;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModDampenerFieldComponent : Component
{
    /// <summary>
    /// Nullable, so the component can exist with no entity set here.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Module;

    [DataField, AutoNetworkedField]
    public float Radius = 2.5f;

    /// <summary>
    /// Like the other floats, this default applies unless prototype data overrides it.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float SpeedMultiplier = 0.04f;

    [DataField, AutoNetworkedField]
    public float DamageMultiplier = 0.75f;
}
