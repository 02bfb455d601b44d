// Stand-in for the base game's anomalies: Content.Shared.Anomaly (the anomaly, its core, its mob-spawning effect and its events).
using Content.Shared.Anomaly.Components;
using Robust.Shared.Prototypes;

namespace Content.Shared.Anomaly.Components
{
    [RegisterComponent]
    public sealed partial class AnomalyComponent : Component
    {
        /// <summary>The core left when the anomaly goes.</summary>
        [DataField]
        public EntProtoId? CorePrototype;

        [DataField]
        public float Severity;

        [DataField]
        public float Stability;
    }

    [ByRefEvent]
    public readonly record struct AnomalyPulseEvent(EntityUid Anomaly, float Stability, float Severity, float PowerModifier);

    [ByRefEvent]
    public readonly record struct AnomalySupercriticalEvent(EntityUid Anomaly, float PowerModifier);

    [ByRefEvent]
    public readonly record struct AnomalyShutdownEvent(EntityUid Anomaly, bool Supercritical);

    [ByRefEvent]
    public readonly record struct AnomalyStabilityChangedEvent(EntityUid Anomaly, float Stability, float Severity);

    [ByRefEvent]
    public readonly record struct AnomalySeverityChangedEvent(EntityUid Anomaly, float Stability, float Severity);
}

namespace Content.Shared.Anomaly.Effects.Components
{
    /// <summary>An anomaly that spawns entities around it on its events.</summary>
    [RegisterComponent]
    public sealed partial class EntitySpawnAnomalyComponent : Component
    {
        [DataField]
        public List<EntitySpawnSettingsEntry> Entries = new();
    }

    [DataDefinition]
    public partial record struct EntitySpawnSettingsEntry
    {
        [DataField]
        public List<EntProtoId> Spawns { get; set; } = new();

        [DataField]
        public AnomalySpawnSettings Settings { get; set; } = new();

        public EntitySpawnSettingsEntry() { }
    }
}

namespace Content.Shared.Anomaly
{
    /// <summary>Where and on which events an anomaly spawns.</summary>
    [DataDefinition]
    public partial record struct AnomalySpawnSettings
    {
        [DataField]
        public int MinAmount { get; set; } = 1;

        [DataField]
        public int MaxAmount { get; set; } = 1;

        [DataField]
        public float MinRange { get; set; } = 0f;

        [DataField]
        public float MaxRange { get; set; } = 2f;

        [DataField]
        public bool SpawnOnPulse { get; set; } = true;

        public AnomalySpawnSettings() { }
    }
}
