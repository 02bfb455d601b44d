/*
 * On every check, totals the stack counts that each player's mob carries of a configured stack
 * type, and grants one progress step for each entry whose Amount that total reaches.
 */
using Content.Velrivo.Shared.EntityConditions;
using Content.Shared.Stacks;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class CarryingStackConditionSystem : PeriodicConditionSystem<CarryingStackCondition>
{
    [Dependency] private readonly CarriedItemsSystem _carried = default!;

    protected override void Check()
    {
        foreach (var player in PlayerManager.Sessions)
        {
            if (player.AttachedEntity is not { } mob)
                continue;

            var items = _carried.GetCarriedItems(mob);
            foreach (var (proto, condition) in Entries)
            {
                var count = 0;
                // Counts from several stacks of the same type add up, so stacks of 20 and 15 meet
                // an Amount of 30.
                foreach (var ent in items)
                {
                    if (!TryComp<StackComponent>(ent, out var stack) ||
                        stack.StackTypeId != condition.Stack)
                    {
                        continue;
                    }

                    count += stack.Count;
                }

                if (count >= condition.Amount)
                {
                    // Progress is added again on every check for as long as the total stays at or
                    // above the amount.
                    Achievements.AddProgress(mob, proto, 1);
                }
            }
        }
    }
}
