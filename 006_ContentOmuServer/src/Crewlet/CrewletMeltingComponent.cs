using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Attached to a crewlet that is melting.
/// </summary>
[RegisterComponent, AutoGenerateComponentPause]
public sealed partial class CrewletMeltingComponent : Component
{
    /// <summary>
    /// When the crewlet liquifies completely.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan MeltAt;
}
