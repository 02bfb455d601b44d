// Stand-in for the base game's cargo orders: Content.Shared.Cargo (+ .Components, .Prototypes).
using Content.Shared.Cargo.Components;
using Content.Shared.Cargo.Prototypes;
using Content.Shared.Radio;
using Content.Shared.Station.Components;
using Robust.Shared.Prototypes;

namespace Content.Shared.Cargo
{
    /// <summary>An order for an amount of a product, paid from an account; once approved it may be delivered.</summary>
    public sealed class CargoOrderData(int orderId, string productId, string productName, int price, int orderQuantity,
        string requester, string reason, ProtoId<CargoAccountPrototype> account)
    {
        public readonly int OrderId = orderId;
        public readonly string ProductId = productId;
        public readonly string ProductName = productName;
        public readonly int Price = price;
        public readonly int OrderQuantity = orderQuantity;
        public readonly string Requester = requester;
        public readonly string Reason = reason;
        public readonly ProtoId<CargoAccountPrototype> Account = account;
        public bool Approved;
        public string? Approver;

        public void SetApproverData(string? fullName, string? jobTitle)
            => Approver = jobTitle == null ? fullName : $"{fullName} ({jobTitle})";
    }

    /// <summary>Raised for a console's order to be delivered; whoever delivers it sets Handled.</summary>
    [ByRefEvent]
    public record struct FulfillCargoOrderEvent(Entity<StationDataComponent> Station, CargoOrderData Order, Entity<CargoOrderConsoleComponent> OrderConsole)
    {
        public bool Handled;
    }
}

namespace Content.Shared.Cargo.Components
{
    /// <summary>A console that orders from an account.</summary>
    [RegisterComponent]
    public sealed partial class CargoOrderConsoleComponent : Component
    {
        [DataField]
        public ProtoId<CargoAccountPrototype> Account = "Cargo";
    }
}

namespace Content.Shared.Cargo.Prototypes
{
    /// <summary>A department's account; its orders are announced on the radio channel.</summary>
    [Prototype]
    public sealed partial class CargoAccountPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;

        [DataField(required: true)]
        public ProtoId<RadioChannelPrototype> RadioChannel;
    }
}
