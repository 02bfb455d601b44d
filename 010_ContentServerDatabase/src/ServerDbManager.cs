/*
 * Opens the configured database and serves the achievement queries. Init must run first: it picks
 * the engine from cvars, stores a factory for a context of the matching subclass, and migrates the
 * schema. Every query then creates and disposes its own short-lived context. Writes to achievement
 * progress pass through one semaphore, so one caller's read and insert never interleave with
 * another's.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using Robust.Shared.Configuration;
using Robust.Shared.IoC;
using Robust.Shared.Log;
using Robust.Shared.Network;

namespace Content.Server.Database;

public interface IServerDbManager
{
    /// <summary>
    /// Opens the database the cvars choose and applies every migration it lacks.
    /// </summary>
    void Init();

    /// <summary>
    /// Returns every progress row of one player, read without change tracking; an unknown player
    /// gives an empty list.
    /// </summary>
    Task<List<AchievementProgress>> GetAchievementProgressAsync(NetUserId userId, CancellationToken cancel = default);

    /// <summary>
    /// Adds <paramref name="delta"/> to the player's progress on the achievement, making the row if there is none,
    /// and records <paramref name="unlockedAt"/> when given and no unlock time is stored yet.
    /// </summary>
    Task AddAchievementProgressAsync(NetUserId userId, string achievementId, int delta, DateTime? unlockedAt);

    /// <summary>
    /// The number of players the database knows and, per achievement, how many of them unlocked it.
    /// </summary>
    Task<(int PlayerCount, Dictionary<string, int> UnlockCounts)> GetAchievementStatsAsync();
}

public sealed class ServerDbManager : IServerDbManager
{
    [Dependency] private readonly IConfigurationManager _cfg = default!;
    [Dependency] private readonly ILogManager _logManager = default!;

    // achievement_progress has no unique (player, achievement) index, so the read-then-write of an
    // upsert runs one at a time to never insert the same pair twice.
    private readonly SemaphoreSlim _writeLock = new(1, 1);

    /// <summary>
    /// Set only by Init; a query called before Init invokes a null delegate and throws.
    /// </summary>
    private Func<ServerDbContext> _createContext = default!;

    public void Init()
    {
        var sawmill = _logManager.GetSawmill("db");
        var engine = _cfg.GetCVar(DatabaseCVars.Engine);
        string target;
        switch (engine)
        {
            case "sqlite":
                var sqlite = new SqliteConnectionStringBuilder { DataSource = _cfg.GetCVar(DatabaseCVars.SqlitePath) };
                var sqliteOptions = new DbContextOptionsBuilder<SqliteServerDbContext>().UseSqlite(sqlite.ToString()).Options;
                _createContext = () => new SqliteServerDbContext(sqliteOptions);
                target = sqlite.DataSource;
                break;
            case "postgres":
                var pg = new NpgsqlConnectionStringBuilder
                {
                    Host = _cfg.GetCVar(DatabaseCVars.PostgresHost),
                    Port = _cfg.GetCVar(DatabaseCVars.PostgresPort),
                    Database = _cfg.GetCVar(DatabaseCVars.PostgresDatabase),
                    Username = _cfg.GetCVar(DatabaseCVars.PostgresUsername),
                    Password = _cfg.GetCVar(DatabaseCVars.PostgresPassword),
                };
                var pgOptions = new DbContextOptionsBuilder<PostgresServerDbContext>().UseNpgsql(pg.ToString()).Options;
                _createContext = () => new PostgresServerDbContext(pgOptions);
                // The logged target holds host, port and database only, so the password is not
                // written to the log.
                target = $"{pg.Host}:{pg.Port}/{pg.Database}";
                break;
            default:
                throw new InvalidConfigurationException($"database.engine is '{engine}'; it must be sqlite or postgres.");
        }

        using var db = _createContext();
        // Pending migrations are listed before Migrate runs, so the logged count is the number
        // this call applied; an up-to-date database logs 0.
        var pending = db.Database.GetPendingMigrations().ToList();
        db.Database.Migrate();
        sawmill.Info($"Database {engine} at {target}: applied {pending.Count} migration(s), now at {db.Database.GetAppliedMigrations().LastOrDefault()}.");
    }

    public async Task<List<AchievementProgress>> GetAchievementProgressAsync(NetUserId userId, CancellationToken cancel = default)
    {
        Guid user = userId;
        await using var db = _createContext();
        return await db.AchievementProgress.AsNoTracking().Where(a => a.PlayerUserId == user).ToListAsync(cancel);
    }

    public async Task AddAchievementProgressAsync(NetUserId userId, string achievementId, int delta, DateTime? unlockedAt)
    {
        Guid user = userId;
        // The semaphore serializes writers in this process only; readers take no lock.
        await _writeLock.WaitAsync();
        try
        {
            await using var db = _createContext();
            // A missing player row is added here and saved by the same SaveChanges as the progress
            // row.
            if (!await db.Player.AnyAsync(p => p.UserId == user))
                db.Player.Add(new Player { UserId = user });

            // SingleOrDefault throws if two rows for the pair exist, which the write lock
            // prevents.
            var row = await db.AchievementProgress.SingleOrDefaultAsync(a => a.PlayerUserId == user && a.AchievementId == achievementId);
            if (row == null)
            {
                row = new AchievementProgress { PlayerUserId = user, AchievementId = achievementId };
                db.AchievementProgress.Add(row);
            }

            // Progress accumulates: a stored 3 with delta 2 saves 5, and a negative delta lowers
            // it. The first stored unlock time wins; later ones are dropped, and a null never
            // clears a stored time.
            row.Progress += delta;
            row.UnlockedAt ??= unlockedAt;
            // EF runs the inserts and the update in one transaction, so a failure leaves neither
            // the new player row nor the progress row behind.
            await db.SaveChangesAsync();
        }
        finally
        {
            // Released in finally so that a failed save does not block every later writer.
            _writeLock.Release();
        }
    }

    public async Task<(int PlayerCount, Dictionary<string, int> UnlockCounts)> GetAchievementStatsAsync()
    {
        await using var db = _createContext();
        var players = await db.Player.CountAsync();
        // Only unlocked rows are grouped, so an achievement nobody unlocked has no key rather than
        // a 0: rows (A unlocked, A unlocked, B not) give {A: 2}.
        var unlocks = await db.AchievementProgress
            .Where(a => a.UnlockedAt != null)
            .GroupBy(a => a.AchievementId)
            .Select(g => new { g.Key, Count = g.Count() })
            .ToDictionaryAsync(g => g.Key, g => g.Count);
        return (players, unlocks);
    }
}
