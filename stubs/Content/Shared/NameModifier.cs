// Stand-in for the base game's name modifiers: Content.Shared.NameModifier (the base name kept while modifiers change the shown one).
namespace Content.Shared.NameModifier.EntitySystems
{
    using Content.Shared.NameModifier.Components;

    /// <summary>Raised to collect the modifiers of an entity's name; the highest priority one is shown.</summary>
    public sealed class RefreshNameModifiersEvent(string baseName) : EntityEventArgs
    {
        public readonly string BaseName = baseName;
        public readonly List<(LocId Format, int Priority, (string, object)[] Args)> Modifiers = new();

        public void AddModifier(LocId locId, int priority = 0, params (string, object)[] extraArgs) => Modifiers.Add((locId, priority, extraArgs));
    }

    public sealed class NameModifierSystem : EntitySystem
    {
        [Dependency] private readonly MetaDataSystem _meta = default!;

        /// <summary>The name without modifiers.</summary>
        public string GetBaseName(EntityUid uid) => TryComp<NameModifierComponent>(uid, out var modifier) ? modifier.BaseName : Name(uid);

        public void RefreshNameModifiers(EntityUid uid)
        {
            var baseName = GetBaseName(uid);
            var ev = new RefreshNameModifiersEvent(baseName);
            RaiseLocalEvent(uid, ev);
            if (ev.Modifiers.Count == 0)
            {
                RemComp<NameModifierComponent>(uid);
                _meta.SetEntityName(uid, baseName);
                return;
            }
            EnsureComp<NameModifierComponent>(uid).BaseName = baseName;
            var (format, _, args) = ev.Modifiers.MaxBy(m => m.Priority);
            _meta.SetEntityName(uid, Loc.GetString(format, [("baseName", baseName), .. args]));
        }
    }
}

namespace Content.Shared.NameModifier.Components
{
    [RegisterComponent]
    public sealed partial class NameModifierComponent : Component
    {
        public string BaseName = "";
    }
}
