using Content.Shared.Damage;
using Robust.Shared.Audio;

namespace Content.Velrivo.Shared.Silicon.Bots;

/// <summary>
/// A bot that welds damaged machines back together.
/// </summary>
[RegisterComponent]
public sealed partial class WeldbotComponent : Component
{
    /// <summary>
    /// The damage a weld takes away (negative types heal), and the types it can mend.
    /// </summary>
    [DataField(required: true)]
    public DamageSpecifier DamageAmount = default!;

    [DataField(required: true)]
    public SoundSpecifier WeldSound = default!;
}
