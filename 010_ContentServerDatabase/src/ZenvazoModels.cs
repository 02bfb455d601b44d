/*
 * Defines the stored records and Entity Framework Core mapping for a points economy. It covers
 * wallets, a ledger, awards with approvals, a product catalogue, purchases and the items they lead
 * to (tokens and token uses, round requests, voice entries and claims, Discord roles), plus audit
 * and operation records. The classes only carry data. ZenvazoModel.Configure, given a
 * ModelBuilder, sets their tables, keys, indexes, check constraints and foreign keys, and seeds
 * one lock row and the product price list. Every foreign key uses Restrict, so a referenced
 * wallet, award, product, purchase or token cannot be deleted while rows still point at it.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace Content.Server.Database;

/// <summary>A player's current ZENVAZO balance and lifetime earnings.</summary>
public sealed class ZenvazoWallet
{
    /// <summary>
    /// Primary key of the wallet table, so each user has at most one wallet; ledger and purchase
    /// rows must name an existing wallet here.
    /// </summary>
    public Guid UserId { get; set; }
    /// <summary>
    /// The ck_zenvazo_balance constraint makes the database reject any save that would leave this
    /// below zero.
    /// </summary>
    public long Balance { get; set; }
    public long Earned { get; set; }
}

/// <summary>
/// Configure seeds exactly one row, Id 1, with Revision left at its default of 0.
/// </summary>
public sealed class ZenvazoLock
{
    public int Id { get; set; }
    public long Revision { get; set; }
}

/// <summary>
/// The ck_zenvazo_award constraint rejects an Amount of zero or less. Status starts as "pending",
/// and rows are indexed by Recipient together with PaidAt.
/// </summary>
public sealed class ZenvazoAward
{
    public Guid Id { get; set; }
    public Guid Recipient { get; set; }
    public Guid Initiator { get; set; }
    public string Category { get; set; } = "";
    public string Reason { get; set; } = "";
    public int Amount { get; set; }
    public bool Exceptional { get; set; }
    public string Status { get; set; } = "pending";
    public long At { get; set; }
    public long PaidAt { get; set; }
}

/// <summary>
/// Keyed by AwardId and Approver together, so one approver can have only one row per award, and
/// AwardId must name an existing award.
/// </summary>
public sealed class ZenvazoApproval
{
    public Guid AwardId { get; set; }
    public Guid Approver { get; set; }
    public bool Senior { get; set; }
    public long At { get; set; }
}

/// <summary>
/// Rows are indexed by UserId then At for per-user lookups in time order, and UserId must match an
/// existing wallet.
/// </summary>
public sealed class ZenvazoLedger
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid Actor { get; set; }
    public string Reason { get; set; } = "";
    public long Delta { get; set; }
    public long Balance { get; set; }
    public long At { get; set; }
}

/// <summary>
/// The key is the string Id, so seeded ids such as "flex3" are the values purchases refer to. Price
/// must be above zero, and Enabled defaults to true, including for seeded rows.
/// </summary>
public sealed class ZenvazoProduct
{
    public string Id { get; set; } = "";
    public int Price { get; set; }
    public bool Enabled { get; set; } = true;
}

/// <summary>
/// Each purchase must reference an existing wallet and product. Its Price is its own column, kept
/// apart from the product's current Price.
/// </summary>
public sealed class ZenvazoPurchase
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string ProductId { get; set; } = "";
    public int Price { get; set; }
    public long At { get; set; }
}

/// <summary>
/// Each token must belong to an existing purchase. Jobs defaults to the text "[]" and Status to
/// "available", and the (UserId, Status) index serves lookups by user and state.
/// </summary>
public sealed class ZenvazoToken
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid PurchaseId { get; set; }
    public int Multiplier { get; set; }
    public bool Flexible { get; set; }
    public long Expires { get; set; }
    public Guid Reservation { get; set; }
    public string Status { get; set; } = "available";
    public string Jobs { get; set; } = "[]";
    public string Server { get; set; } = "";
}

/// <summary>
/// Each use must reference an existing token, and Status starts as "reserved".
/// </summary>
public sealed class ZenvazoTokenUse
{
    public Guid Id { get; set; }
    public Guid TokenId { get; set; }
    public Guid UserId { get; set; }
    public string Status { get; set; } = "reserved";
    public string Job { get; set; } = "";
    public bool Command { get; set; }
    public int Multiplier { get; set; }
    public string Server { get; set; } = "";
    public string Round { get; set; } = "";
    public long At { get; set; }
}

/// <summary>
/// No foreign key is set here; the (Status, At) index supports reading requests of one status in
/// time order, starting from "queued".
/// </summary>
public sealed class ZenvazoRoundRequest
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string ProductId { get; set; } = "";
    public string Parameters { get; set; } = "";
    public int Price { get; set; }
    public string Status { get; set; } = "queued";
    public long At { get; set; }
    public long CompletedAt { get; set; }
}

/// <summary>
/// Keyed by UserId, so each user has one voice row. Speaker also has a unique index, so two users
/// can never hold the same Speaker value.
/// </summary>
public sealed class ZenvazoVoice
{
    public Guid UserId { get; set; }
    public string Speaker { get; set; } = "";
    public Guid PurchaseId { get; set; }
    public string Consent { get; set; } = "";
    public string Status { get; set; } = "pending";
}

/// <summary>
/// Keyed by Speaker, so each Speaker value can appear in only one claim row.
/// </summary>
public sealed class ZenvazoVoiceClaim
{
    public string Speaker { get; set; } = "";
    public Guid UserId { get; set; }
}

/// <summary>
/// Keyed by UserId, allowing one role row per user; the (Status, LeaseUntil) index supports queries
/// by status and lease time.
/// </summary>
public sealed class ZenvazoDiscordRole
{
    public Guid UserId { get; set; }
    public Guid PurchaseId { get; set; }
    public string Name { get; set; } = "";
    public string Color { get; set; } = "";
    public string DiscordId { get; set; } = "";
    public string RoleId { get; set; } = "";
    public string Status { get; set; } = "pending";
    public string PreviousName { get; set; } = "";
    public string PreviousColor { get; set; } = "";
    public Guid Delivery { get; set; }
    public long LeaseUntil { get; set; }
    public string Lease { get; set; } = "";
}

/// <summary>
/// No foreign keys; the (Target, At) index serves lookups of one target's entries over time.
/// </summary>
public sealed class ZenvazoAudit
{
    public Guid Id { get; set; }
    public Guid Operation { get; set; }
    public Guid Actor { get; set; }
    public Guid Target { get; set; }
    public string Action { get; set; } = "";
    public string Detail { get; set; } = "";
    public long At { get; set; }
}

/// <summary>
/// Keyed by Id only; Fingerprint and Result are plain strings with no index or constraint.
/// </summary>
public sealed class ZenvazoOperation
{
    public Guid Id { get; set; }
    public string Fingerprint { get; set; } = "";
    public string Result { get; set; } = "";
    public Guid Actor { get; set; }
    public long At { get; set; }
}

/// <summary>EF model for ZENVAZO. Every table uses the alnevia_zenvazo_ prefix and money constraints require non-negative balance and earnings and positive awards/products.</summary>
public static class ZenvazoModel
{
    public static void Configure(ModelBuilder model)
    {
        model.Entity<ZenvazoLock>().ToTable("alnevia_zenvazo_lock").HasKey(x => x.Id);
        // HasData makes migrations insert this row, so it exists without application code creating
        // it.
        model.Entity<ZenvazoLock>().HasData(new ZenvazoLock { Id = 1 });
        model.Entity<ZenvazoWallet>().ToTable("alnevia_zenvazo_wallet", t =>
        {
            t.HasCheckConstraint("ck_zenvazo_balance", "balance >= 0");
            t.HasCheckConstraint("ck_zenvazo_earned", "earned >= 0");
        }).HasKey(x => x.UserId);
        model.Entity<ZenvazoLedger>().ToTable("alnevia_zenvazo_ledger").HasKey(x => x.Id);
        model.Entity<ZenvazoLedger>().HasIndex(x => new { x.UserId, x.At });
        model.Entity<ZenvazoLedger>().HasOne<ZenvazoWallet>()
            .WithMany().HasForeignKey(x => x.UserId)
            .OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoOperation>().ToTable("alnevia_zenvazo_operation").HasKey(x => x.Id);
        model.Entity<ZenvazoAward>().ToTable("alnevia_zenvazo_award", t =>
        {
            t.HasCheckConstraint("ck_zenvazo_award", "amount > 0");
        }).HasKey(x => x.Id);
        model.Entity<ZenvazoAward>().HasIndex(x => new { x.Recipient, x.PaidAt });
        // Composite key: inserting a second approval by the same approver for the same award
        // fails.
        model.Entity<ZenvazoApproval>().ToTable("alnevia_zenvazo_approval").HasKey(x => new { x.AwardId, x.Approver });
        model.Entity<ZenvazoApproval>().HasOne<ZenvazoAward>()
            .WithMany().HasForeignKey(x => x.AwardId)
            .OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoProduct>().ToTable("alnevia_zenvazo_product", t =>
        {
            t.HasCheckConstraint("ck_zenvazo_price", "price > 0");
        }).HasKey(x => x.Id);
        model.Entity<ZenvazoPurchase>().ToTable("alnevia_zenvazo_purchase").HasKey(x => x.Id);
        model.Entity<ZenvazoPurchase>().HasIndex(x => new { x.UserId, x.At });
        model.Entity<ZenvazoPurchase>().HasOne<ZenvazoWallet>()
            .WithMany().HasForeignKey(x => x.UserId)
            .OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoPurchase>().HasOne<ZenvazoProduct>()
            .WithMany().HasForeignKey(x => x.ProductId)
            .OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoToken>().ToTable("alnevia_zenvazo_token").HasKey(x => x.Id);
        model.Entity<ZenvazoToken>().HasIndex(x => new { x.UserId, x.Status });
        model.Entity<ZenvazoToken>().HasOne<ZenvazoPurchase>()
            .WithMany().HasForeignKey(x => x.PurchaseId)
            .OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoTokenUse>().ToTable("alnevia_zenvazo_token_use").HasKey(x => x.Id);
        model.Entity<ZenvazoTokenUse>().HasIndex(x => new { x.UserId, x.At });
        model.Entity<ZenvazoTokenUse>().HasOne<ZenvazoToken>()
            .WithMany().HasForeignKey(x => x.TokenId)
            .OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoRoundRequest>().ToTable("alnevia_zenvazo_round_request").HasKey(x => x.Id);
        model.Entity<ZenvazoRoundRequest>().HasIndex(x => new { x.Status, x.At });
        model.Entity<ZenvazoVoice>().ToTable("alnevia_zenvazo_voice").HasKey(x => x.UserId);
        // Unique index: a second ZenvazoVoice with an already used Speaker is rejected by the
        // database.
        model.Entity<ZenvazoVoice>().HasIndex(x => x.Speaker).IsUnique();
        model.Entity<ZenvazoVoiceClaim>().ToTable("alnevia_zenvazo_voice_claim").HasKey(x => x.Speaker);
        model.Entity<ZenvazoVoice>().HasOne<ZenvazoPurchase>()
            .WithMany().HasForeignKey(x => x.PurchaseId)
            .OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoDiscordRole>().ToTable("alnevia_zenvazo_discord_role").HasKey(x => x.UserId);
        model.Entity<ZenvazoDiscordRole>().HasIndex(x => new { x.Status, x.LeaseUntil });
        model.Entity<ZenvazoDiscordRole>().HasOne<ZenvazoPurchase>()
            .WithMany().HasForeignKey(x => x.PurchaseId)
            .OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoAudit>().ToTable("alnevia_zenvazo_audit").HasKey(x => x.Id);
        model.Entity<ZenvazoAudit>().HasIndex(x => new { x.Target, x.At });
        // Fourteen (id, price) pairs seed the catalogue. Every price is positive, so each row
        // passes ck_zenvazo_price; editing a pair changes the seed data that migrations apply.
        foreach (var item in new[] {
            ("priority3", 60), ("priority5", 150), ("pack3", 165), ("pack5", 420),
            ("flex3", 100), ("flex5", 190), ("mode", 350), ("map", 250), ("govfor", 200),
            ("opfor", 200), ("full", 800), ("voice", 600), ("discord", 300), ("rename", 50) })
        {
            // Item1 becomes the product key and Item2 its price, while Enabled keeps its default
            // of true.
            model.Entity<ZenvazoProduct>().HasData(new ZenvazoProduct { Id = item.Item1, Price = item.Item2 });
        }
    }
}
