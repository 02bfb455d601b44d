using Robust.Shared.Prototypes;

namespace Content.Velrivo.Common.StationEvents.SecretPlus;

/// <summary>A kind of station event, such as "Neutral".</summary>
[Prototype]
public sealed partial class EventTypePrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;
}
