namespace Content.Velrivo.Shared.Nullspace;

/// <summary>What a light fixture in the maze is doing.</summary>
public enum NullspaceFixtureKind : byte
{
    On,
    Flicker,
    Dead,
}

/// <summary>What the nullspace clown is doing.</summary>
[Serializable, Robust.Shared.Serialization.NetSerializable]
public enum NullspaceClownState : byte
{
    Walk,
    Pause,
    Charge,
    Drift,
    Opposite,
    Caught,
}
