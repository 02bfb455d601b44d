/*
 * Networked component holding one float that prototypes can set and that generated component state
 * sends to clients.
 */
using System.ComponentModel;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModQuickCuffComponent : Component
{
    /// <summary>
    /// Defaults to 0.5 unless a prototype sets its own value.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float Multiplier = 0.5f;
}
