using Robust.Shared.GameObjects;

namespace Content.Velrivo.Common.Surgery;

/// <summary>
/// Raised on the surgeon when an organ is put into a patient.
/// </summary>
[ByRefEvent]
public readonly record struct OrganTransplantedEvent;
