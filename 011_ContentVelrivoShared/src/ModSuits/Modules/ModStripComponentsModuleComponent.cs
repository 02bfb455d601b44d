using Content.Velrivo.Shared.ModSuits.Systems.Modules;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModStripComponentsModuleComponent : Component
{
    /// <summary>
    ///     Component names to strip.
    /// </summary>
    [DataField(required: true)]
    public List<string> Components = [];
}
