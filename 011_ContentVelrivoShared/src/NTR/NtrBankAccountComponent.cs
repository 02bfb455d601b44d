using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.NTR;

[RegisterComponent]
public sealed partial class NtrBankAccountComponent : Component
{
    /// <summary>
    /// Current credits, loaded from prototype data; nothing here stops it going negative.
    /// </summary>
    [DataField]
    public int Balance = 0;

    /// <summary>
    /// How many credits total have been earned.
    /// </summary>
    [DataField]
    public int TotalEarned = 0;
}
