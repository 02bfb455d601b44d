/*
 * Registered entity component carrying a name and a proximity radius, both read from serialized
 * data.
 */
using JetBrains.Annotations;
using Robust.Shared.GameObjects;
using Robust.Shared.Network;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.PlayerListener;

[RegisterComponent]
public sealed partial class DormNotifierMarkerComponent : Component
{
    [DataField]
    public string Name = "";

    /// <summary>
    /// Defaults to 1 when the data leaves it out.
    /// </summary>
    [DataField]
    public float ProximityRadius = 1f;

}
