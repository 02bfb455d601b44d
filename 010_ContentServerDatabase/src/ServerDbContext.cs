/*
 * Defines the EF Core model that both database engines share and gives it snake_case names.
 * OnModelCreating sets the one explicit key and lets ZenvazoModel.Configure add its part of the
 * model. It then walks every entity type and rewrites table and column names with SnakeCase. Two
 * sealed subclasses each tie the options type to one engine, so the manager can build a context
 * for whichever engine is configured while the model stays identical.
 */
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Content.Server.Database
{
    /// <summary>
    /// The server's model, shared by both engines. Tables and columns are snake_case, as the migrations and the
    /// check constraints name them; key and index names keep EF's PK_/FK_/IX_ form.
    /// </summary>
    public abstract class ServerDbContext(DbContextOptions options) : DbContext(options)
    {
        /// <summary>
        /// The null! initializers only silence nullability warnings; DbContext assigns these DbSet
        /// properties itself when a context is constructed.
        /// </summary>
        public DbSet<Player> Player { get; set; } = null!;
        public DbSet<AntagWeight> AntagWeight { get; set; } = null!;
        public DbSet<Profile> Profile { get; set; } = null!;
        public DbSet<ProfileRoleBackground> ProfileRoleBackground { get; set; } = null!;
        public DbSet<ProfileBasicSkill> ProfileBasicSkill { get; set; } = null!;
        public DbSet<ProfileEasySkill> ProfileEasySkill { get; set; } = null!;
        public DbSet<Poll> Poll { get; set; } = null!;
        public DbSet<PollSeen> PollSeen { get; set; } = null!;
        public DbSet<AchievementProgress> AchievementProgress { get; set; } = null!;
        public DbSet<BiStat> BiStat { get; set; } = null!;
        public DbSet<AutoMapVoteConfig> AutoMapVoteConfig { get; set; } = null!;
        public DbSet<GamePresetConfigEntity> GamePresetConfig { get; set; } = null!;
        public DbSet<UserIdLoginMigration> UserIdLoginMigration { get; set; } = null!;
        public DbSet<ZenvazoWallet> ZenvazoWallet { get; set; } = null!;
        public DbSet<ZenvazoLock> ZenvazoLock { get; set; } = null!;
        public DbSet<ZenvazoLedger> ZenvazoLedger { get; set; } = null!;
        public DbSet<ZenvazoOperation> ZenvazoOperation { get; set; } = null!;
        public DbSet<ZenvazoAward> ZenvazoAward { get; set; } = null!;
        public DbSet<ZenvazoApproval> ZenvazoApproval { get; set; } = null!;
        public DbSet<ZenvazoProduct> ZenvazoProduct { get; set; } = null!;
        public DbSet<ZenvazoPurchase> ZenvazoPurchase { get; set; } = null!;
        public DbSet<ZenvazoToken> ZenvazoToken { get; set; } = null!;
        public DbSet<ZenvazoTokenUse> ZenvazoTokenUse { get; set; } = null!;
        public DbSet<ZenvazoRoundRequest> ZenvazoRoundRequest { get; set; } = null!;
        public DbSet<ZenvazoVoice> ZenvazoVoice { get; set; } = null!;
        public DbSet<ZenvazoVoiceClaim> ZenvazoVoiceClaim { get; set; } = null!;
        public DbSet<ZenvazoDiscordRole> ZenvazoDiscordRole { get; set; } = null!;
        public DbSet<ZenvazoAudit> ZenvazoAudit { get; set; } = null!;

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // One row per old user id: a login moves an id once.
            modelBuilder.Entity<UserIdLoginMigration>().HasKey(x => x.OldUserId);

            // Runs before the naming loop below, so entity types added here are renamed too unless
            // they are given a table name explicitly.
            ZenvazoModel.Configure(modelBuilder);

            foreach (var entity in modelBuilder.Model.GetEntityTypes())
            {
                // Names given by [Table] or ToTable stay; the rest come from the class name.
                if (((IConventionEntityType) entity).GetTableNameConfigurationSource() is null or ConfigurationSource.Convention)
                    entity.SetTableName(SnakeCase(entity.ClrType.Name));

                // Columns, unlike tables, are renamed without checking how their name was set, so
                // a column name configured anywhere else is replaced too.
                foreach (var property in entity.GetProperties())
                    property.SetColumnName(SnakeCase(property.Name));
            }
        }

        private static string SnakeCase(string name)
        {
            // An underscore goes before each capital that follows a lowercase letter or digit,
            // then everything is lowercased: PlayerUserId becomes player_user_id. A capital after
            // another capital gets none, so UserID gives user_id but HTTPCode gives httpcode.
            return Regex.Replace(name, "(?<=[a-z0-9])[A-Z]", "_$0").ToLowerInvariant();
        }
    }

    public sealed class PostgresServerDbContext(DbContextOptions<PostgresServerDbContext> options) : ServerDbContext(options);

    public sealed class SqliteServerDbContext(DbContextOptions<SqliteServerDbContext> options) : ServerDbContext(options);
}
