// Stand-in for the base game's antag selection: Content.Server.Antag (how many antags a rule's definitions ask for).
using Content.Server.Antag.Components;
using Robust.Shared.Enums;
using Robust.Shared.Player;

namespace Content.Server.Antag.Components
{
    [RegisterComponent]
    public sealed partial class AntagSelectionComponent : Component
    {
        [DataField]
        public List<AntagSelectionDefinition> Definitions = new();

        /// <summary>The minds it made antagonists, with their names.</summary>
        public List<(EntityUid, string)> AssignedMinds = new();

        /// <summary>Sessions chosen for each definition before the rule starts.</summary>
        [ViewVariables]
        public Dictionary<AntagSelectionDefinition, HashSet<ICommonSession>> PreSelectedSessions = new();
    }

    /// <summary>One kind of antag a rule makes: one per <see cref="PlayerRatio"/> players, between Min and Max.</summary>
    [DataDefinition]
    public sealed partial class AntagSelectionDefinition
    {
        [DataField]
        public int Min = 1;

        [DataField]
        public int Max = 1;

        [DataField]
        public int PlayerRatio = 10;

        /// <summary>Chaos each antag of this kind is worth to the game director.</summary>
        [DataField]
        public float? ChaosScore;
    }
}

namespace Content.Server.Antag
{
    public sealed class AntagSelectionSystem : EntitySystem
    {
        /// <summary>Sessions that are connected or in the game.</summary>
        public int GetTotalPlayerCount(IList<ICommonSession> pool)
            => pool.Count(s => s.Status is SessionStatus.Connected or SessionStatus.InGame);

        public int GetTargetAntagCount(Entity<AntagSelectionComponent> ent, int playerCount, AntagSelectionDefinition def)
            => Math.Clamp(playerCount / Math.Max(def.PlayerRatio, 1), def.Min, def.Max);

        /// <summary>Scales each definition's Min and Max, rounded, Max never below Min.</summary>
        public void ScaleAntagDefinitionCounts(Entity<AntagSelectionComponent> ent, float scale)
        {
            foreach (var def in ent.Comp.Definitions)
            {
                def.Min = (int) MathF.Round(def.Min * scale);
                def.Max = Math.Max(def.Min, (int) MathF.Round(def.Max * scale));
            }
        }
    }
}
