// Stand-in for the base game's character profiles: Content.Shared.Preferences.
using Content.Shared.Roles;

namespace Content.Shared.Preferences;

/// <summary>A player's character: the alternate title chosen for each job.</summary>
public sealed class HumanoidCharacterProfile
{
    public Dictionary<string, AlternateJobTitle> AlternateTitles { get; } = new();
}
