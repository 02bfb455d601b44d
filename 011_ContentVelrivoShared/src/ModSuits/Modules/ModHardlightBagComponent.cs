using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Analyzers;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules; 

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModHardlightBagComponent : Component
{
    /// <summary>
    /// Null means no entity is linked; edits reach clients once the component is dirtied.
    /// </summary>
    [DataField]
    [AutoNetworkedField]
    public EntityUid? Projector;
}
