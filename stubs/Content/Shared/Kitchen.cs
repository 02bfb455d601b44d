// Stand-in for the base game's microwaves: Content.Shared.Kitchen.
namespace Content.Shared.Kitchen;

/// <summary>Raised on each thing in a microwave as it starts; User switched it on.</summary>
public sealed class BeingMicrowavedEvent(EntityUid? user) : HandledEntityEventArgs
{
    public readonly EntityUid? User = user;
}
