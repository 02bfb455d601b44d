// Stand-in for the base game's holiday items: Content.Server.Holiday.Christmas (gifts and the things that hand out a limited number of items).
namespace Content.Server.Holiday.Christmas;

/// <summary>Hands out a limited number of items, such as a present pile.</summary>
[RegisterComponent]
public sealed partial class LimitedItemGiverComponent : Component;

/// <summary>A gift; SelectedEntity is the prototype it holds.</summary>
[RegisterComponent]
public sealed partial class RandomGiftComponent : Component
{
    [DataField]
    public string? SelectedEntity;
}

/// <summary>Opens gifts (named for event order only).</summary>
public sealed class RandomGiftSystem : EntitySystem;
