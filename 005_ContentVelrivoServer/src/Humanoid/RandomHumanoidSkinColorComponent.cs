/*
 * Component holding one palette name, set from entity data.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Humanoid;

[RegisterComponent]
public sealed partial class RandomHumanoidSkinColorComponent : Component
{
    /// <summary>
    /// Entity data must supply this; default! only silences the nullability warning.
    /// </summary>
    [DataField(required: true)]
    public string Palette = default!;
}
