using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.MisandryBox.Mind;

/// <summary>
/// Used to save/restore mind roles/job roles/etc as this uses copies instead of moving entities
/// </summary>
[RegisterComponent]
public sealed partial class TemporaryMindComponent : Component
{
    /// <summary>
    /// Mind to restore once the temporary copy ends; serialized so it survives save and load.
    /// </summary>
    [DataField]
    public EntityUid OriginalMind;

    [DataField]
    public EntityUid DisposableMind;
}
