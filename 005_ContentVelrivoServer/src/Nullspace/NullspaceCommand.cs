/*
 * Sends a player into nullspace from the console through NullspaceSystem.TryEnter. Only hosts can
 * run it, because of the Host admin flag. The arguments are checked in order: argument count, then
 * target session, then the optional delay. Each failure writes a localized error and returns
 * before the system is called. The delay is a non-negative number of seconds, passed along as
 * clownAt, and it stays null when no second argument is given.
 */
using System.Linq;
using Content.Velrivo.Shared.Nullspace;
using Content.Server.Administration;
using Content.Shared.Administration;
using Robust.Server.Player;
using Robust.Shared.Console;
using Robust.Shared.Player;
using Robust.Shared.Toolshed;
using Robust.Shared.Utility;

namespace Content.Velrivo.Server.Nullspace;

[AdminCommand(AdminFlags.Host)]
public sealed class NullspaceCommand : LocalizedEntityCommands
{
    [Dependency] private IPlayerManager _player = default!;
    [Dependency] private NullspaceSystem _nullspace = default!;
    public override string Command => "nullspace";

    public override void Execute(IConsoleShell shell, string argStr, string[] args)
    {
        if (args.Length > 2)
        {
            shell.WriteError(Loc.GetString("shell-wrong-arguments-number"));
            return;
        }

        ICommonSession? target;
        // Giving no argument or "_" targets the caller. On the server console shell.Player is
        // null, so the check below reports that the command cannot run from the server.
        if (args.Length == 0 || args[0] == "_")
        {
            target = shell.Player;
        }
        else if (!_player.TryGetSessionByUsername(args[0], out target))
        {
            shell.WriteError(Loc.GetString("cmd-nullspace-no-player", ("player", args[0])));
            return;
        }

        if (target is null)
        {
            shell.WriteError(Loc.GetString("shell-cannot-run-command-from-server"));
            return;
        }

        float? clownAt = null;
        if (args.Length == 2)
        {
            // Invariant culture makes "1.5" parse the same on every locale, and NumberStyles.Float
            // also accepts exponents, so "2e1" gives 20. Negative values are rejected, but zero is
            // allowed.
            if (!float.TryParse(args[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds) || seconds < 0f)
            {
                shell.WriteError(Loc.GetString("cmd-nullspace-bad-delay", ("delay", args[1])));
                return;
            }
            clownAt = seconds;
        }

        // The error returned here is a localization key, which is why it goes through
        // Loc.GetString rather than being printed directly.
        if (!_nullspace.TryEnter(target, clownAt, out var error))
        {
            shell.WriteError(Loc.GetString(error));
            return;
        }

        shell.WriteLine(Loc.GetString("cmd-nullspace-sent", ("player", target.Name)));
    }

    /// <summary>
    /// The first argument completes to the connected player names in sorted order. The second
    /// argument only shows a hint for the delay.
    /// </summary>
    public override CompletionResult GetCompletion(IConsoleShell shell, string[] args) => args.Length switch
    {
        1 => CompletionResult.FromHintOptions(_player.Sessions.Select(s => s.Name).OrderBy(n => n), Loc.GetString("cmd-nullspace-hint-player")),
        2 => CompletionResult.FromHint(Loc.GetString("cmd-nullspace-hint-delay")),
        _ => CompletionResult.Empty,
    };
}
