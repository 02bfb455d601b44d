namespace Content.Velrivo.Shared.Singularity.Components;

/// <summary>The state a radiation collector is in; no value is named yet.</summary>
public enum RadCollectorState : byte;
