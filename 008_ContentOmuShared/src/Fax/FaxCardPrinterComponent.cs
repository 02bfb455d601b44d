/*
 * Component holding a card entity prototype ID that prototype data must supply.
 */
using Robust.Shared.Serialization;
using Robust.Shared.Prototypes;

namespace Content.Omu.Shared.Fax;

[RegisterComponent]
public sealed partial class FaxCardPrinterComponent : Component
{
    [DataField(required: true)]
    public EntProtoId Card;
}
