namespace Content.Velrivo.Common.Antags;

/// <summary>
/// The slasher's machete during a massacre.
/// </summary>
[RegisterComponent]
public sealed partial class SlasherMassacreMacheteComponent : Component
{
    [DataField]
    public EntityUid? Slasher;
}
