// Stand-in for the base game's admin flags and admin log messages: Content.Shared.Administration (+ .Logs).
namespace Content.Shared.Administration
{
    /// <summary>
    /// This stub defines only four flags, unlike the game's AdminFlags, which also has flags such
    /// as Admin, Ban and Debug.
    /// </summary>
    [Flags]
    public enum AdminFlags : uint
    {
        None = 0,
        Logs = 1 << 0,
        Fun = 1 << 1,
        Host = 1u << 31,
    }
}

namespace Content.Shared.Administration.Logs
{
    using System.Runtime.CompilerServices;
    using System.Text;

    public interface ISharedAdminLogManager
    {
        bool Enabled { get; }

        void Add(Database.LogType type, Database.LogImpact impact, [InterpolatedStringHandlerArgument("")] ref LogStringHandler handler);

        /// <summary>At medium impact.</summary>
        void Add(Database.LogType type, [InterpolatedStringHandlerArgument("")] ref LogStringHandler handler);
    }

    /// <summary>Builds an admin log message, keeping each formatted value under its name.</summary>
    [InterpolatedStringHandler]
    public ref struct LogStringHandler
    {
        private readonly StringBuilder _builder;
        public readonly Dictionary<string, object?> Values;

        public LogStringHandler(int literalLength, int formattedCount, ISharedAdminLogManager? logger, out bool isEnabled)
        {
            isEnabled = logger?.Enabled ?? true;
            _builder = new StringBuilder(literalLength);
            Values = new Dictionary<string, object?>(formattedCount);
        }

        public void AppendLiteral(string literal) => _builder.Append(literal);

        public void AppendFormatted<T>(T value, [CallerArgumentExpression(nameof(value))] string? argument = null)
        {
            if (argument != null)
                Values[argument] = value;
            _builder.Append(value?.ToString() ?? "null");
        }

        /// <summary>A format names the value's key, as in <c>{player:Player}</c>.</summary>
        public void AppendFormatted<T>(T value, string? format, [CallerArgumentExpression(nameof(value))] string? argument = null)
            => AppendFormatted(value, format ?? argument);

        public string ToStringAndClear()
        {
            var text = _builder.ToString();
            _builder.Clear();
            return text;
        }
    }
}
