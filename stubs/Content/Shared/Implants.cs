// Stand-in for the base game's implants: Content.Shared.Implants (the events raised on an implant put in or taken out).
namespace Content.Shared.Implants;

/// <summary>Raised on an implant once it is in a body.</summary>
[ByRefEvent]
public readonly record struct ImplantImplantedEvent(EntityUid Implant, EntityUid Implanted);

/// <summary>Raised on an implant once it is out of a body.</summary>
[ByRefEvent]
public readonly record struct ImplantRemovedEvent(EntityUid Implant, EntityUid Implanted);
