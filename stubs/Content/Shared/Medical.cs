// Stand-in for the base game's defibrillators and health analyzers: Content.Shared.Medical, Content.Shared.MedicalScanner.
using Content.Shared.DoAfter;

namespace Content.Shared.Medical
{
    /// <summary>Raised on the target before a defibrillator zaps it.</summary>
    [ByRefEvent]
    public readonly record struct TargetBeforeDefibrillatorZapsEvent(EntityUid EntityUsingDefib);

    /// <summary>Raised on the target once a defibrillator has zapped it; User held the defibrillator.</summary>
    [ByRefEvent]
    public readonly record struct TargetDefibrillatedEvent(EntityUid User);
}

namespace Content.Shared.MedicalScanner
{
    [RegisterComponent]
    public sealed partial class HealthAnalyzerComponent : Component;

    /// <summary>Raised on the analyzer when its scan of the target ends.</summary>
    public sealed partial class HealthAnalyzerDoAfterEvent : SimpleDoAfterEvent;
}
