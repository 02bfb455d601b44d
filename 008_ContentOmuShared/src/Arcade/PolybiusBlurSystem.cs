/*
 * Feeds the component's blur amount into the entity's blurry-vision total. Adding or removing the
 * component asks the vision system to recompute, and GetBlurEvent is answered by adding the
 * component's Blur.
 */
using Content.Shared.Eye.Blinding.Systems;

namespace Content.Omu.Shared.Arcade;

/// <summary>
/// Adds the blur of <see cref="PolybiusBlurComponent"/> to an entity's vision.
/// </summary>
public sealed class PolybiusBlurSystem : EntitySystem
{
    [Dependency] private readonly BlurryVisionSystem _blurryVision = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PolybiusBlurComponent, MapInitEvent>(OnMapInit);
        SubscribeLocalEvent<PolybiusBlurComponent, ComponentShutdown>(OnShutdown);

        SubscribeLocalEvent<PolybiusBlurComponent, GetBlurEvent>(OnGetBlur);

    }

    private void OnMapInit(Entity<PolybiusBlurComponent> ent, ref MapInitEvent args) => _blurryVision.UpdateBlurMagnitude(ent.Owner);

    private void OnShutdown(Entity<PolybiusBlurComponent> ent, ref ComponentShutdown args)
    {
        // Skips the recompute when the whole entity is being torn down, not just this component.
        if (TerminatingOrDeleted(ent)) return;
        _blurryVision.UpdateBlurMagnitude(ent.Owner);
    }

    private void OnGetBlur(Entity<PolybiusBlurComponent> ent, ref GetBlurEvent args)
    {
        // During shutdown the stage is past Running, so a recompute triggered from OnShutdown no
        // longer counts this blur.
        if (ent.Comp.LifeStage <= ComponentLifeStage.Running)
            args.Blur += ent.Comp.Blur;
    }
}
