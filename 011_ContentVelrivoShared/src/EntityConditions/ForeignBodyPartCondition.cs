/*
 * Defines a condition and a system that pass for a humanoid when any of its body parts carries a
 * species other than the humanoid's own.
 */
using Content.Shared.Body.Part;
using Content.Shared.Body.Systems;
using Content.Shared.EntityConditions;
using Content.Shared.Humanoid;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.EntityConditions;

/// <summary>
/// Checks if the entity has a foreign body part inside it.
/// </summary>
public sealed partial class ForeignBodyPartCondition : EntityConditionBase<ForeignBodyPartCondition>
{
    public override string EntityConditionGuidebookText(IPrototypeManager prototype) =>
        string.Empty;
}

public sealed class ForeignBodyPartEntityConditionSystem : EntityConditionSystem<HumanoidAppearanceComponent, ForeignBodyPartCondition>
{
    [Dependency] private readonly SharedBodySystem _body = default!;

    protected override void Condition(
            Entity<HumanoidAppearanceComponent> entity,
            ref EntityConditionEvent<ForeignBodyPartCondition> args)
    {
        foreach (var (_, part) in _body.GetBodyChildren(entity))
        {
            // Parts with no species set are skipped, so they never count as foreign.
            if (string.IsNullOrEmpty(part.Species))
                continue;

            // A part with a different species id sets the result and ends the loop, while matching
            // parts leave the result unchanged.
            if (part.Species != entity.Comp.Species.Id)
            {
                args.Result = true;
                break;
            }
        }
    }
}
