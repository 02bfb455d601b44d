using Robust.Shared.Configuration;

namespace Content.Server.Database;

/// <summary>
/// Where the server keeps its database: SQLite in a file by default, or a PostgreSQL server when
/// <see cref="Engine"/> is "postgres".
/// </summary>
[CVarDefs]
public static class DatabaseCVars
{
    /// <summary>"sqlite" or "postgres".</summary>
    public static readonly CVarDef<string> Engine =
        CVarDef.Create("database.engine", "sqlite", CVar.SERVERONLY);

    /// <summary>The SQLite file, relative to the working directory unless rooted.</summary>
    public static readonly CVarDef<string> SqlitePath =
        CVarDef.Create("database.sqlite_path", "content.db", CVar.SERVERONLY);

    public static readonly CVarDef<string> PostgresHost =
        CVarDef.Create("database.pg_host", "localhost", CVar.SERVERONLY);

    public static readonly CVarDef<int> PostgresPort =
        CVarDef.Create("database.pg_port", 5432, CVar.SERVERONLY);

    public static readonly CVarDef<string> PostgresDatabase =
        CVarDef.Create("database.pg_database", "content", CVar.SERVERONLY);

    public static readonly CVarDef<string> PostgresUsername =
        CVarDef.Create("database.pg_username", "content", CVar.SERVERONLY);

    public static readonly CVarDef<string> PostgresPassword =
        CVarDef.Create("database.pg_password", "", CVar.SERVERONLY | CVar.CONFIDENTIAL);
}
