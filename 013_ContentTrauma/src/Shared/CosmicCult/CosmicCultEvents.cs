using Robust.Shared.Serialization;

namespace Content.Trauma.Shared.CosmicCult;

/// <summary>
/// Raised every tick for displaying the cosmic siphon indicators
/// </summary> 
public sealed class CosmicSiphonIndicatorEvent : EntityEventArgs
{
    /// <summary>
    /// Carries no fields, so any handler that needs details must look them up itself.
    /// </summary>
    public CosmicSiphonIndicatorEvent() { }
}

/// <summary>
/// Raised when cosmic cult changes its leader
/// </summary>
public sealed class CosmicCultLeadChangedEvent : EntityEventArgs
{
    public CosmicCultLeadChangedEvent() { }
}

/// <summary>
/// Raised when dagon adds new cultist to a cosmic cult
/// </summary>
public sealed class CosmicCultAddedCultistEvent : EntityEventArgs
{
    public CosmicCultAddedCultistEvent() { }
}
