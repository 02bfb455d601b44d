// Stand-in for the base game's server cloning: Content.Server.Cloning (a copy is the original's prototype with the settings' components copied).
namespace Content.Server.Cloning
{
    using Content.Shared.Cloning;
    using Content.Shared.Cloning.Events;
    using Robust.Shared.Map;
    using Robust.Shared.Prototypes;

    public sealed class CloningSystem : EntitySystem
    {
        [Dependency] private readonly IPrototypeManager _proto = default!;
        [Dependency] private readonly IComponentFactory _factory = default!;

        public bool TryCloning(EntityUid original, MapCoordinates coords, ProtoId<CloningSettingsPrototype> settingsId, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out EntityUid? clone)
        {
            clone = null;
            if (Prototype(original) is not { } proto || !_proto.TryIndex(settingsId, out var settings))
                return false;
            clone = Spawn(proto.ID, coords);
            foreach (var name in settings.Components)
            {
                var type = _factory.GetRegistration(name).Type;
                if (EntityManager.TryGetComponent(original, type, out var comp))
                    CopyComp(original, clone.Value, comp);
            }
            var ev = new CloningEvent();
            RaiseLocalEvent(original, ref ev);
            return true;
        }
    }
}
