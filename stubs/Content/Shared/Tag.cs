// Stand-in for the base game's tags: Content.Shared.Tag.
using Robust.Shared.Prototypes;

namespace Content.Shared.Tag;

[Prototype]
public sealed partial class TagPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;
}
