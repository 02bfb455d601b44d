// Stand-in for the base game's batteries and power cells: Content.Shared.Power*, Content.Shared.PowerCell*.
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Containers.ItemSlots;
using Content.Shared.Power;
using Content.Shared.Power.Components;
using Content.Shared.PowerCell.Components;

namespace Content.Shared.Power
{
    public enum BatteryState : byte
    {
        Neither,
        Full,
        Empty,
    }

    /// <summary>Raised on a battery to sum up how fast it charges (negative: drains), per second.</summary>
    [ByRefEvent]
    public record struct RefreshChargeRateEvent(float NewChargeRate);

    /// <summary>Raised on a battery when it becomes full or empty, or stops being so.</summary>
    [ByRefEvent]
    public record struct BatteryStateChangedEvent(BatteryState OldState, BatteryState NewState);

    /// <summary>Raised on an entity whose power cell slot got or lost a cell.</summary>
    [ByRefEvent]
    public record struct PowerCellChangedEvent(bool Ejected);
}

namespace Content.Shared.Power.Components
{
    [RegisterComponent]
    public sealed partial class BatteryComponent : Component
    {
        [DataField]
        public float MaxCharge = 1000f;

        [DataField("startingCharge")]
        public float CurrentCharge = 1000f;

        /// <summary>Charge gained per second, from the last <see cref="RefreshChargeRateEvent"/>.</summary>
        [ViewVariables]
        public float ChargeRate;

        [ViewVariables]
        public BatteryState State = BatteryState.Neither;
    }
}

namespace Content.Shared.Power.EntitySystems
{
    public class SharedBatterySystem : EntitySystem
    {
        public override void Update(float frameTime)
        {
            var query = EntityQueryEnumerator<BatteryComponent>();
            while (query.MoveNext(out var uid, out var battery))
            {
                if (battery.ChargeRate != 0f)
                    ChangeCharge((uid, battery), battery.ChargeRate * frameTime);
            }
        }

        public float GetCharge(Entity<BatteryComponent?> ent)
            => Resolve(ent, ref ent.Comp, false) ? ent.Comp.CurrentCharge : 0f;

        public float GetChargeLevel(Entity<BatteryComponent?> ent)
            => Resolve(ent, ref ent.Comp, false) && ent.Comp.MaxCharge > 0f ? ent.Comp.CurrentCharge / ent.Comp.MaxCharge : 0f;

        /// <summary>Adds (or takes, when negative) charge, kept within 0 and the maximum.</summary>
        public void ChangeCharge(Entity<BatteryComponent?> ent, float amount)
        {
            if (!Resolve(ent, ref ent.Comp, false))
                return;
            ent.Comp.CurrentCharge = Math.Clamp(ent.Comp.CurrentCharge + amount, 0f, ent.Comp.MaxCharge);
            Dirty(ent.Owner, ent.Comp);
            var state = ent.Comp.CurrentCharge <= 0f ? BatteryState.Empty
                : ent.Comp.CurrentCharge >= ent.Comp.MaxCharge ? BatteryState.Full
                : BatteryState.Neither;
            if (state == ent.Comp.State)
                return;
            var ev = new BatteryStateChangedEvent(ent.Comp.State, state);
            ent.Comp.State = state;
            RaiseLocalEvent(ent.Owner, ref ev);
        }

        public bool TryUseCharge(Entity<BatteryComponent?> ent, float amount)
        {
            if (!Resolve(ent, ref ent.Comp, false) || ent.Comp.CurrentCharge < amount)
                return false;
            ChangeCharge(ent, -amount);
            return true;
        }

        /// <summary>Asks the battery and what relays from it how fast it charges now.</summary>
        public void RefreshChargeRate(Entity<BatteryComponent?> ent)
        {
            if (!Resolve(ent, ref ent.Comp, false))
                return;
            var ev = new RefreshChargeRateEvent(0f);
            RaiseLocalEvent(ent.Owner, ref ev);
            ent.Comp.ChargeRate = ev.NewChargeRate;
        }
    }

    /// <summary>Whether a machine is powered: a powered receiver on it.</summary>
    public sealed class SharedPowerReceiverSystem : EntitySystem
    {
        public bool IsPowered(EntityUid uid) => TryComp<Content.Server.Power.Components.ApcPowerReceiverComponent>(uid, out var receiver) && receiver.Powered;
    }
}

namespace Content.Shared.PowerCell.Components
{
    /// <summary>An item slot that holds the entity's power cell.</summary>
    [RegisterComponent]
    public sealed partial class PowerCellSlotComponent : Component
    {
        [DataField]
        public string CellSlotId = "cell_slot";
    }
}

namespace Content.Shared.PowerCell
{
    public class PowerCellSystem : EntitySystem
    {
        [Dependency] private readonly ItemSlotsSystem _itemSlots = default!;

        /// <summary>The entity's own battery, else the battery in its power cell slot.</summary>
        public bool TryGetBatteryFromEntityOrSlot(EntityUid uid, [NotNullWhen(true)] out Entity<BatteryComponent>? battery)
        {
            battery = null;
            if (TryComp(uid, out BatteryComponent? own))
                battery = (uid, own);
            else if (TryComp(uid, out PowerCellSlotComponent? slot) &&
                     _itemSlots.GetItemOrNull(uid, slot.CellSlotId) is { } cell &&
                     TryComp(cell, out BatteryComponent? cellBattery))
                battery = (cell, cellBattery);
            return battery != null;
        }
    }
}
