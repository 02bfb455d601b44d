/*
 * Component holding one float range setting, default 2, serialized from data.
 */
namespace Content.Velrivo.Server.Flashbang;

[RegisterComponent]
public sealed partial class FlashSoundSuppressionComponent : Component
{
    /// <summary>
    /// Also editable live through view variables.
    /// </summary>
    [DataField, ViewVariables(VVAccess.ReadWrite)]
    public float ProtectionRange = 2f;
}
