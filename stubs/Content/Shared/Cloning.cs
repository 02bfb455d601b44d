// Stand-in for the base game's cloning events: Content.Shared.Cloning.Events.
namespace Content.Shared.Cloning.Events;

/// <summary>Raised on the original when a clone of it is made.</summary>
[ByRefEvent]
public record struct CloningEvent;
