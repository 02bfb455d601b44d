/*
 * Defines entity classes and the Entity Framework Core mapping for wallets, a ledger, award
 * approvals, a product shop and the records that purchases lead to. Configure maps each entity to
 * a table and sets its keys and indexes. It adds check constraints and links child rows to parents
 * with Restrict foreign keys. It also seeds one lock row and a fixed product catalogue. Times are
 * stored as long values, and statuses and job lists as plain strings.
 */
using System;
using Microsoft.EntityFrameworkCore;

namespace Content.Server.Database;

/// <summary>
/// Keyed by UserId, so each user has at most one wallet; the check constraints in Configure make
/// the database reject any save that drives Balance or Earned below zero.
/// </summary>
public sealed class ZenvazoWallet
{
    public Guid UserId { get; set; }
    public long Balance { get; set; }
    public long Earned { get; set; }
}

/// <summary>
/// Configure seeds exactly one row with Id 1 and Revision 0, so that row exists once the seeding
/// migration has run.
/// </summary>
public sealed class ZenvazoLock
{
    public int Id { get; set; }
    public long Revision { get; set; }
}

/// <summary>
/// Each row stores a Delta and a Balance for UserId; the Restrict foreign key to the wallet blocks
/// deleting a wallet that still has ledger rows.
/// </summary>
public sealed class ZenvazoLedger
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid Actor { get; set; }
    public long Delta { get; set; }
    public long Balance { get; set; }
    public string Reason { get; set; } = "";
    public long At { get; set; }
}

/// <summary>
/// The composite key (AwardId, Approver) allows one approval per approver per award, so a second
/// insert for the same pair fails.
/// </summary>
public sealed class ZenvazoApproval
{
    public Guid AwardId { get; set; }
    public Guid Approver { get; set; }
    public bool Senior { get; set; }
    public long At { get; set; }
}

/// <summary>
/// Enabled starts true, and the seeded products set only Id and Price, so every seeded product is
/// enabled.
/// </summary>
public sealed class ZenvazoProduct
{
    public string Id { get; set; } = "";
    public int Price { get; set; }
    public bool Enabled { get; set; } = true;
}

/// <summary>
/// Price is its own column, so it keeps its value if the product row's price is changed later.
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
/// New tokens start with Status "available" and Jobs "[]"; the (UserId, Status) index covers
/// lookups of one user's tokens by status.
/// </summary>
public sealed class ZenvazoToken
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public Guid PurchaseId { get; set; }
    public string Status { get; set; } = "available";
    public string Jobs { get; set; } = "[]";
    public int Multiplier { get; set; }
    public bool Flexible { get; set; }
    public long Expires { get; set; }
    public Guid Reservation { get; set; }
    public string Server { get; set; } = "";
}

/// <summary>
/// Status starts as "reserved", and each use must point at an existing token through a Restrict
/// foreign key.
/// </summary>
public sealed class ZenvazoTokenUse
{
    public Guid Id { get; set; }
    public Guid TokenId { get; set; }
    public Guid UserId { get; set; }
    public string Job { get; set; } = "";
    public string Status { get; set; } = "reserved";
    public bool Command { get; set; }
    public int Multiplier { get; set; }
    public long At { get; set; }
    public string Server { get; set; } = "";
    public string Round { get; set; } = "";
}

/// <summary>
/// Unlike purchases, this table has no foreign key to a wallet or product, so the database does not
/// check UserId or ProductId here.
/// </summary>
public sealed class ZenvazoRoundRequest
{
    public Guid Id { get; set; }
    public Guid UserId { get; set; }
    public string ProductId { get; set; } = "";
    public string Parameters { get; set; } = "";
    public string Status { get; set; } = "queued";
    public int Price { get; set; }
    public long At { get; set; }
    public long CompletedAt { get; set; }
}

/// <summary>
/// Keyed by UserId, so each user has at most one voice row, and the unique Speaker index stops two
/// users holding the same Speaker.
/// </summary>
public sealed class ZenvazoVoice
{
    public Guid UserId { get; set; }
    public Guid PurchaseId { get; set; }
    public string Speaker { get; set; } = "";
    public string Consent { get; set; } = "";
    public string Status { get; set; } = "pending";
}

/// <summary>
/// Keyed by Speaker, so each Speaker string can appear in only one claim row.
/// </summary>
public sealed class ZenvazoVoiceClaim
{
    public Guid UserId { get; set; }
    public string Speaker { get; set; } = "";
}

public static class ZenvazoModel
{
    /// <summary>
    /// Every foreign key set up here uses DeleteBehavior.Restrict, so deleting a parent row that
    /// children still reference fails instead of cascading.
    /// </summary>
    public static void Configure(ModelBuilder model)
    {
        model.Entity<ZenvazoLock>().ToTable("alnevia_zenvazo_lock").HasKey(x => x.Id);
        // HasData needs the key value given explicitly, which is why Id is set to 1 here.
        model.Entity<ZenvazoLock>().HasData(new ZenvazoLock { Id = 1 });
        model.Entity<ZenvazoWallet>().ToTable("alnevia_zenvazo_wallet", t =>
        {
            t.HasCheckConstraint("ck_zenvazo_balance", "balance >= 0");
            t.HasCheckConstraint("ck_zenvazo_earned", "earned >= 0");
        }).HasKey(x => x.UserId);
        model.Entity<ZenvazoLedger>().ToTable("alnevia_zenvazo_ledger").HasKey(x => x.Id);
        model.Entity<ZenvazoLedger>().HasIndex(x => new { x.UserId, x.At });
        model.Entity<ZenvazoLedger>().HasOne<ZenvazoWallet>().WithMany()
            .HasForeignKey(x => x.UserId).OnDelete(DeleteBehavior.Restrict);
        // This entity gets only a table name and key here, with no index, constraint or foreign
        // key.
        model.Entity<ZenvazoOperation>().ToTable("alnevia_zenvazo_operation").HasKey(x => x.Id);
        model.Entity<ZenvazoAward>().ToTable("alnevia_zenvazo_award", t =>
            t.HasCheckConstraint("ck_zenvazo_award", "amount > 0")).HasKey(x => x.Id);
        // The (Recipient, PaidAt) index covers queries that filter awards by recipient and payment
        // time together.
        model.Entity<ZenvazoAward>().HasIndex(x => new { x.Recipient, x.PaidAt });
        model.Entity<ZenvazoApproval>().ToTable("alnevia_zenvazo_approval").HasKey(x => new { x.AwardId, x.Approver });
        model.Entity<ZenvazoApproval>().HasOne<ZenvazoAward>().WithMany()
            .HasForeignKey(x => x.AwardId).OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoProduct>().ToTable("alnevia_zenvazo_product", t =>
            t.HasCheckConstraint("ck_zenvazo_price", "price > 0")).HasKey(x => x.Id);
        model.Entity<ZenvazoPurchase>().ToTable("alnevia_zenvazo_purchase").HasKey(x => x.Id);
        model.Entity<ZenvazoPurchase>().HasIndex(x => new { x.UserId, x.At });
        model.Entity<ZenvazoPurchase>().HasOne<ZenvazoWallet>().WithMany()
            .HasForeignKey(x => x.UserId).OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoPurchase>().HasOne<ZenvazoProduct>().WithMany()
            .HasForeignKey(x => x.ProductId).OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoToken>().ToTable("alnevia_zenvazo_token").HasKey(x => x.Id);
        model.Entity<ZenvazoToken>().HasIndex(x => new { x.UserId, x.Status });
        model.Entity<ZenvazoToken>().HasOne<ZenvazoPurchase>().WithMany()
            .HasForeignKey(x => x.PurchaseId).OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoTokenUse>().ToTable("alnevia_zenvazo_token_use").HasKey(x => x.Id);
        model.Entity<ZenvazoTokenUse>().HasIndex(x => new { x.UserId, x.At });
        model.Entity<ZenvazoTokenUse>().HasOne<ZenvazoToken>().WithMany()
            .HasForeignKey(x => x.TokenId).OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoRoundRequest>().ToTable("alnevia_zenvazo_round_request").HasKey(x => x.Id);
        model.Entity<ZenvazoRoundRequest>().HasIndex(x => new { x.Status, x.At });
        model.Entity<ZenvazoVoice>().ToTable("alnevia_zenvazo_voice").HasKey(x => x.UserId);
        model.Entity<ZenvazoVoice>().HasIndex(x => x.Speaker).IsUnique();
        model.Entity<ZenvazoVoiceClaim>().ToTable("alnevia_zenvazo_voice_claim").HasKey(x => x.Speaker);
        model.Entity<ZenvazoVoice>().HasOne<ZenvazoPurchase>().WithMany()
            .HasForeignKey(x => x.PurchaseId).OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoDiscordRole>().ToTable("alnevia_zenvazo_discord_role").HasKey(x => x.UserId);
        // The (Status, LeaseUntil) index covers queries that filter role rows by status and lease
        // time together.
        model.Entity<ZenvazoDiscordRole>().HasIndex(x => new { x.Status, x.LeaseUntil });
        model.Entity<ZenvazoDiscordRole>().HasOne<ZenvazoPurchase>().WithMany()
            .HasForeignKey(x => x.PurchaseId).OnDelete(DeleteBehavior.Restrict);
        model.Entity<ZenvazoAudit>().ToTable("alnevia_zenvazo_audit").HasKey(x => x.Id);
        // The (Target, At) index lets audit rows for one target be read in time order.
        model.Entity<ZenvazoAudit>().HasIndex(x => new { x.Target, x.At });
        // These rows are seed data, so changing an id or price here changes the data a new
        // migration writes. Each price must stay above zero to pass ck_zenvazo_price.
        foreach (var product in new[]
        {
            ("priority3", 60), ("priority5", 150), ("pack3", 165), ("pack5", 420), ("flex3", 100), ("flex5", 190),
            ("mode", 350), ("map", 250), ("govfor", 200), ("opfor", 200), ("full", 800),
            ("voice", 600), ("discord", 300), ("rename", 50)
        })
            model.Entity<ZenvazoProduct>().HasData(new ZenvazoProduct { Id = product.Item1, Price = product.Item2 });
    }
}
