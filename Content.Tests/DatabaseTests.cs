/*
 * Runs the server database layer against real engines. Every test builds its own configuration and
 * gets a fresh SQLite file or PostgreSQL database through ServerDbManager.Init. The test receives
 * both the manager and a factory for raw contexts on that same database, and the database is
 * removed afterwards. Each scenario is written once as a static method and bound to both engines
 * by a pair of one-line tests; the PostgreSQL half is skipped unless a server is configured.
 */
using Content.Server.Database;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Npgsql;
using Robust.Shared.Configuration;
using Robust.Shared.IoC;
using Robust.Shared.Log;
using Robust.Shared.Network;

namespace Content.Tests;

/// <summary>Runs only where CONTENT_TEST_PG_HOST names a PostgreSQL server; elsewhere it is reported as skipped.</summary>
public sealed class PostgresFactAttribute : FactAttribute
{
    public PostgresFactAttribute()
    {
        // An empty value counts as unset, so the test is skipped rather than pointed at an empty
        // host. xUnit reports any test whose Skip is not null without running it.
        if (Environment.GetEnvironmentVariable("CONTENT_TEST_PG_HOST") is not { Length: > 0 })
            Skip = "CONTENT_TEST_PG_HOST is not set: no PostgreSQL server to test against.";
    }
}

/// <summary>
/// Each test gets a database of its own, made empty by ServerDbManager.Init from the cvars and deleted after:
/// a temp SQLite file, or a uniquely named PostgreSQL database (its user needs CREATEDB).
/// </summary>
public sealed class DatabaseTests
{
    /// <summary>
    /// Each pair runs one scenario on both engines, so a difference between them shows up as one
    /// test of the pair failing.
    /// </summary>
    [Fact] public Task SqliteMigratesFromEmpty() => InDatabase("sqlite", MigratesFromEmpty);
    [PostgresFact] public Task PostgresMigratesFromEmpty() => InDatabase("postgres", MigratesFromEmpty);
    [Fact] public Task SqliteProgressPerPlayer() => InDatabase("sqlite", ProgressPerPlayer);
    [PostgresFact] public Task PostgresProgressPerPlayer() => InDatabase("postgres", ProgressPerPlayer);
    [Fact] public Task SqliteZenvazoChecks() => InDatabase("sqlite", ZenvazoChecks);
    [PostgresFact] public Task PostgresZenvazoChecks() => InDatabase("postgres", ZenvazoChecks);
    [Fact] public Task SqliteZenvazoSeed() => InDatabase("sqlite", ZenvazoSeed);
    [PostgresFact] public Task PostgresZenvazoSeed() => InDatabase("postgres", ZenvazoSeed);

    /// <summary>
    /// Init has already applied the migrations. This checks that none are left and that the model
    /// has no changes the migrations lack.
    /// </summary>
    private static Task MigratesFromEmpty(IServerDbManager manager, Func<ServerDbContext> context)
    {
        using var db = context();
        Assert.Empty(db.Database.GetPendingMigrations());
        Assert.False(db.Database.HasPendingModelChanges());
        return Task.CompletedTask;
    }

    private static async Task ProgressPerPlayer(IServerDbManager manager, Func<ServerDbContext> context)
    {
        // Two random users keep the rows apart. a adds 2 and then 3 to "first", the second time
        // with an unlock time, so its row must read 5 with that time: progress adds up rather than
        // being replaced.
        var a = new NetUserId(Guid.NewGuid());
        var b = new NetUserId(Guid.NewGuid());
        var unlocked = new DateTime(2026, 7, 1, 12, 0, 0, DateTimeKind.Utc);
        await manager.AddAchievementProgressAsync(a, "first", 2, null);
        await manager.AddAchievementProgressAsync(b, "first", 7, null);
        await manager.AddAchievementProgressAsync(a, "first", 3, unlocked);
        await manager.AddAchievementProgressAsync(b, "second", 1, null);

        var progress = Assert.Single(await manager.GetAchievementProgressAsync(a, CancellationToken.None));
        // The unlock time is turned to UTC before comparing, since an engine need not return it
        // with the UTC kind.
        Assert.Equal(("first", 5, unlocked), (progress.AchievementId, progress.Progress, progress.UnlockedAt?.ToUniversalTime()));
        // Order() sorts the ids so the check doesn't depend on the order rows come back in.
        Assert.Equal(["first", "second"], (await manager.GetAchievementProgressAsync(b)).Select(p => p.AchievementId).Order());

        // Two players have progress rows, and only a's "first" carries an unlock. The stats must
        // therefore be 2 players and one unlock of "first"; b's 7 on "first" adds no unlock.
        var (players, unlocks) = await manager.GetAchievementStatsAsync();
        Assert.Equal(2, players);
        Assert.Equal(new Dictionary<string, int> { ["first"] = 1 }, unlocks);
    }

    private static async Task ZenvazoChecks(IServerDbManager manager, Func<ServerDbContext> context)
    {
        // Each insert breaks a check constraint of the schema, a negative balance or a zero price.
        // It must be refused by the database itself and named by its constraint.
        await Refused(context, db => db.ZenvazoWallet.Add(new ZenvazoWallet { UserId = Guid.NewGuid(), Balance = -5 }), "ck_zenvazo_balance");
        await Refused(context, db => db.ZenvazoProduct.Add(new ZenvazoProduct { Id = "free", Price = 0 }), "ck_zenvazo_price");
    }

    /// <summary>
    /// Runs add on a fresh context and expects SaveChangesAsync to fail. The constraint name is
    /// looked for in the inner exception, which carries the engine's own error message.
    /// </summary>
    private static async Task Refused(Func<ServerDbContext> context, Action<ServerDbContext> add, string check)
    {
        await using var db = context();
        add(db);
        var e = await Assert.ThrowsAsync<DbUpdateException>(() => db.SaveChangesAsync());
        Assert.Contains(check, e.InnerException!.Message);
    }

    private static async Task ZenvazoSeed(IServerDbManager manager, Func<ServerDbContext> context)
    {
        // The migrations seed the products. Every id and price must match the map below and all
        // must be enabled, and there must be exactly one lock row, with id 1 and revision 0.
        await using var db = context();
        var expected = new Dictionary<string, int>
        {
            ["priority3"] = 60, ["priority5"] = 150, ["pack3"] = 165, ["pack5"] = 420, ["flex3"] = 100, ["flex5"] = 190,
            ["mode"] = 350, ["map"] = 250, ["govfor"] = 200, ["opfor"] = 200, ["full"] = 800, ["voice"] = 600,
            ["discord"] = 300, ["rename"] = 50,
        };
        var products = await db.ZenvazoProduct.ToListAsync();
        Assert.Equal(expected, products.ToDictionary(p => p.Id, p => p.Price));
        Assert.All(products, p => Assert.True(p.Enabled));
        var lockRow = Assert.Single(await db.ZenvazoLock.ToListAsync());
        Assert.Equal((1, 0L), (lockRow.Id, lockRow.Revision));
    }

    /// <summary>Sets the cvars for the engine, starts a ServerDbManager on them and runs the test against it.</summary>
    private static async Task InDatabase(string engine, Func<IServerDbManager, Func<ServerDbContext>, Task> test)
    {
        var cfg = new ConfigurationManager();
        cfg.LoadCVarsFromAssembly(typeof(DatabaseCVars).Assembly);
        cfg.SetCVar(DatabaseCVars.Engine, engine);
        // The "N" format gives 32 hex digits without hyphens. The name is unique per test and fits
        // both a file name and an unquoted PostgreSQL database name.
        var name = $"content_test_{Guid.NewGuid():N}";
        Func<ServerDbContext> context;
        if (engine == "sqlite")
        {
            var path = Path.Combine(Path.GetTempPath(), name + ".db");
            cfg.SetCVar(DatabaseCVars.SqlitePath, path);
            var options = new DbContextOptionsBuilder<SqliteServerDbContext>().UseSqlite(new SqliteConnectionStringBuilder { DataSource = path }.ToString()).Options;
            context = () => new SqliteServerDbContext(options);
        }
        else
        {
            // Empty environment values fall back like missing ones. A port that isn't a number
            // makes int.Parse throw before anything is created.
            var env = (string key, string fallback) => Environment.GetEnvironmentVariable(key) is { Length: > 0 } v ? v : fallback;
            cfg.SetCVar(DatabaseCVars.PostgresHost, env("CONTENT_TEST_PG_HOST", ""));
            cfg.SetCVar(DatabaseCVars.PostgresPort, int.Parse(env("CONTENT_TEST_PG_PORT", "5432")));
            cfg.SetCVar(DatabaseCVars.PostgresUsername, env("CONTENT_TEST_PG_USER", "content"));
            cfg.SetCVar(DatabaseCVars.PostgresPassword, env("CONTENT_TEST_PG_PASSWORD", ""));
            cfg.SetCVar(DatabaseCVars.PostgresDatabase, name);
            // Built from the cvars just set, so the raw contexts reach the same database as the
            // manager.
            var connection = new NpgsqlConnectionStringBuilder
            {
                Host = cfg.GetCVar(DatabaseCVars.PostgresHost), Port = cfg.GetCVar(DatabaseCVars.PostgresPort), Database = name,
                Username = cfg.GetCVar(DatabaseCVars.PostgresUsername), Password = cfg.GetCVar(DatabaseCVars.PostgresPassword),
            };
            var options = new DbContextOptionsBuilder<PostgresServerDbContext>().UseNpgsql(connection.ToString()).Options;
            context = () => new PostgresServerDbContext(options);
        }

        // A container of its own, so tests that boot the server's global IoC run beside these undisturbed.
        var deps = new DependencyCollection();
        // Only configuration and logging are registered beside the manager. BuildGraph must run
        // before Resolve so the manager's dependencies are injected.
        deps.RegisterInstance(typeof(IConfigurationManager), cfg);
        deps.RegisterInstance(typeof(ILogManager), new LogManager());
        deps.Register(typeof(IServerDbManager), typeof(ServerDbManager));
        deps.BuildGraph();
        var manager = deps.Resolve<IServerDbManager>();
        try
        {
            // Init sits inside the try so that a failing migration still reaches the cleanup.
            manager.Init();
            await test(manager, context);
        }
        finally
        {
            // Pooled connections can keep the SQLite file open, and PostgreSQL won't drop a
            // database that still has connections. Both pools are therefore emptied before the
            // delete.
            SqliteConnection.ClearAllPools();
            NpgsqlConnection.ClearAllPools();
            await using var db = context();
            await db.Database.EnsureDeletedAsync();
        }
    }
}
