// Stand-in for the base game's alert levels: Content.Server.AlertLevel.
namespace Content.Server.AlertLevel
{
    /// <summary>On a station: its alert level.</summary>
    [RegisterComponent]
    public sealed partial class AlertLevelComponent : Component
    {
        [DataField]
        public string CurrentLevel = "";
    }

    /// <summary>Raised, broadcast, when a station's alert level changes.</summary>
    public sealed class AlertLevelChangedEvent(EntityUid station, string alertLevel) : EntityEventArgs
    {
        public EntityUid Station { get; } = station;
        public string AlertLevel { get; } = alertLevel;
    }
}
