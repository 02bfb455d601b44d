using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Religion.Recall;

/// <summary>
/// Anything with this can be remotely picked up using the recall action.
/// </summary>
[RegisterComponent]
public sealed partial class RecallPrayableComponent : Component
{
    /// <summary>
    /// How long it will take to recall something.
    /// </summary>
    [DataField]
    public TimeSpan DoAfterDuration = TimeSpan.FromSeconds(5);
}
