// Stand-in for the base game's zombies: Content.Shared.Zombies.
namespace Content.Shared.Zombies;

[RegisterComponent]
public sealed partial class ZombieComponent : Component;

/// <summary>Infected, not yet turned: symptoms come every <see cref="SymptomInterval"/> once the grace period is over.</summary>
[RegisterComponent]
public sealed partial class PendingZombieComponent : Component
{
    [DataField]
    public TimeSpan GracePeriod = TimeSpan.Zero;

    [DataField]
    public TimeSpan NextSymptom;

    [DataField]
    public TimeSpan SymptomInterval = TimeSpan.FromSeconds(30);
}
