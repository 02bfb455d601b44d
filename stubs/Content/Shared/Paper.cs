// Stand-in for the base game's paper: Content.Shared.Paper (the stamps and signatures on a sheet).
namespace Content.Shared.Paper
{
    [RegisterComponent]
    public sealed partial class PaperComponent : Component
    {
        public List<StampDisplayInfo> StampedBy = new();
    }

    [DataDefinition]
    public partial struct StampDisplayInfo
    {
        [DataField]
        public string StampedName;

        [DataField]
        public Color StampedColor;
    }
}
