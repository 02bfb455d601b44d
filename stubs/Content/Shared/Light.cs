// Stand-in for the base game's powered lights: Content.Shared.Light (a spooked light flickers; flickers are counted, nothing is drawn).
using Content.Shared.Ghost;
using Content.Shared.Light.Components;

namespace Content.Shared.Light.Components
{
    [RegisterComponent]
    public sealed partial class PoweredLightComponent : Component
    {
        /// <summary>How often the light has flickered.</summary>
        [ViewVariables]
        public int Flickers;
    }
}

namespace Content.Shared.Light.EntitySystems
{
    public sealed class PoweredLightSystem : EntitySystem
    {
        public override void Initialize()
        {
            SubscribeLocalEvent<PoweredLightComponent, GhostBooEvent>(OnGhostBoo);
        }

        private void OnGhostBoo(EntityUid uid, PoweredLightComponent light, GhostBooEvent args)
        {
            light.Flickers++;
            args.Handled = true;
        }
    }
}
