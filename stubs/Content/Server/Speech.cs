// Stand-in for the base game's server accents: Content.Server.Speech.Components.
namespace Content.Server.Speech.Components
{
    /// <summary>Replaces what is said with lines of an accent.</summary>
    [RegisterComponent]
    public sealed partial class ReplacementAccentComponent : Component
    {
        [DataField]
        public string Accent = "";
    }
}
