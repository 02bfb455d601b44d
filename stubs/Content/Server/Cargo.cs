// Stand-in for the base game's server cargo: Content.Server.Cargo (+ .Components, .Systems). A station keeps its orders by account; a telepad on the station takes a console's order and spawns it on its tile.
using Content.Server.Cargo.Components;
using Content.Server.Station.Systems;
using Content.Shared.Cargo;
using Content.Shared.Cargo.Prototypes;
using Content.Shared.Station.Components;
using Robust.Shared.Prototypes;

namespace Content.Server.Cargo.Components
{
    /// <summary>On a station: its orders by account, and how many were ever made.</summary>
    [RegisterComponent]
    public sealed partial class StationCargoOrderDatabaseComponent : Component
    {
        [ViewVariables]
        public readonly Dictionary<ProtoId<CargoAccountPrototype>, List<CargoOrderData>> Orders = new();

        [ViewVariables]
        public int NumOrdersCreated;

        /// <summary>How many orders an account may hold.</summary>
        [DataField]
        public int Capacity = 20;
    }

    /// <summary>A pad that orders are delivered onto.</summary>
    [RegisterComponent]
    public sealed partial class CargoTelepadComponent : Component
    {
        [ViewVariables]
        public readonly List<CargoOrderData> CurrentOrders = new();
    }
}

namespace Content.Server.Cargo.Systems
{
    public sealed class CargoSystem : EntitySystem
    {
        [Dependency] private readonly StationSystem _station = default!;

        public override void Initialize()
        {
            SubscribeLocalEvent<FulfillCargoOrderEvent>(OnFulfill);
        }

        /// <summary>The first anchored telepad on the order's station takes it.</summary>
        private void OnFulfill(ref FulfillCargoOrderEvent args)
        {
            var query = EntityQueryEnumerator<CargoTelepadComponent, TransformComponent>();
            while (!args.Handled && query.MoveNext(out var uid, out var pad, out var xform))
            {
                if (!xform.Anchored || _station.GetOwningStation(uid, xform) != args.Station.Owner)
                    continue;
                pad.CurrentOrders.Add(args.Order);
                args.Handled = true;
            }
        }

        /// <summary>Each telepad spawns what it was given on its own tile.</summary>
        public override void Update(float frameTime)
        {
            var query = EntityQueryEnumerator<CargoTelepadComponent, TransformComponent>();
            while (query.MoveNext(out _, out var pad, out var xform))
            {
                foreach (var order in pad.CurrentOrders)
                {
                    for (var i = 0; i < order.OrderQuantity; i++)
                        Spawn(order.ProductId, xform.Coordinates);
                }

                pad.CurrentOrders.Clear();
            }
        }

        public static int GenerateOrderId(StationCargoOrderDatabaseComponent orderDB) => ++orderDB.NumOrdersCreated;

        /// <summary>Adds an approved order to the account's list; false when the list is full.</summary>
        public bool AddAndApproveOrder(EntityUid dbUid, string spawnId, string name, int cost, int qty, string sender,
            string description, string dest, StationCargoOrderDatabaseComponent component,
            ProtoId<CargoAccountPrototype> account, Entity<StationDataComponent> stationData)
        {
            if (!component.Orders.TryGetValue(account, out var orders))
                component.Orders[account] = orders = new();
            if (orders.Count >= component.Capacity)
                return false;
            var order = new CargoOrderData(GenerateOrderId(component), spawnId, name, cost, qty, sender, description, account) { Approved = true };
            order.SetApproverData(dest, null);
            orders.Add(order);
            return true;
        }

        /// <summary>Removes the account's order with that id.</summary>
        public bool RemoveOrder(EntityUid dbUid, ProtoId<CargoAccountPrototype> account, int orderId, StationCargoOrderDatabaseComponent orderDatabase)
            => orderDatabase.Orders.TryGetValue(account, out var orders) && orders.RemoveAll(o => o.OrderId == orderId) > 0;
    }
}
