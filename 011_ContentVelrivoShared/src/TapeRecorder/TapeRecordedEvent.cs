using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.TapeRecorder;

/// <summary>
/// Raised on whoever records onto a tape.
/// </summary>
[ByRefEvent]
public readonly record struct TapeRecordedEvent;
