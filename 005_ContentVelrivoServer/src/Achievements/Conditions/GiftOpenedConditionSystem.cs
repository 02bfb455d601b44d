/*
 * Credits the user who opens a random gift with progress, filtered by the prototype of the entity
 * the gift has selected.
 */
using Content.Server.Holiday.Christmas;
using Content.Shared.Interaction.Events;
using Content.Shared.Item;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Handles <see cref="GiftOpenedCondition"/>.
/// </summary>
/// <seealso cref="PrototypeFilteredConditionSystem{T}"/>
public sealed class GiftOpenedConditionSystem : PrototypeFilteredConditionSystem<GiftOpenedCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        // Ordered before RandomGiftSystem, so the gift's selected entity is read before that
        // system handles the use.
        SubscribeLocalEvent<ItemComponent, UseInHandEvent>(OnUseInHand, before: [typeof(RandomGiftSystem)]);
    }

    private void OnUseInHand(Entity<ItemComponent> ent, ref UseInHandEvent args)
    {
        // Skips uses another handler already consumed, items that are not gifts, and gifts with
        // nothing selected.
        if (args.Handled ||
            !TryComp<RandomGiftComponent>(ent, out var gift) ||
            gift.SelectedEntity is not { } selected)
        {
            return;
        }

        // The selected entity id is wrapped as an EntProtoId so it can be matched against each
        // condition's prototype filter.
        ProgressMatching(args.User, new EntProtoId(selected));
    }
}
