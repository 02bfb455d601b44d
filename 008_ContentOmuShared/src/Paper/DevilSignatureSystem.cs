/*
 * Swaps the signature name in the signature-name event for a devil's true name.
 */
using Content.Velrivo.Shared.Devil;
using Content.Omu.Common.Paper;
using Robust.Shared.GameObjects;

namespace Content.Omu.Shared.Paper;

public sealed class DevilSignatureSystem : EntitySystem
{
    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<DevilComponent, SignatureNameEvent>(OnSignatureName);
    }

    private void OnSignatureName(Entity<DevilComponent> ent, ref SignatureNameEvent args)
    {
        // A null, empty or whitespace true name leaves the event's name as it arrived.
        if (!string.IsNullOrWhiteSpace(ent.Comp.TrueName))
            args.Name = ent.Comp.TrueName;
    }
}
