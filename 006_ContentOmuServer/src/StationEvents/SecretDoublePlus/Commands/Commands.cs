/*
 * Admin console commands for reading and changing the chaos score held on a
 * SecretDoublePlusComponent. The shared base parses the single numeric argument, finds the
 * component and records the change in both the admin log and an admin chat announcement. getchaos
 * prints the score directly. setchaos does not write the score itself; it validates the input,
 * logs the request and queues a Set operation on the component for later processing.
 */
using System.Diagnostics.CodeAnalysis;
using Content.Server.Administration;
using Content.Server.Administration.Logs;
using Content.Server.Chat.Managers;
using Content.Shared.Administration;
using Content.Shared.Database;
using Robust.Shared.Console;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Player;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus.Commands;

public abstract class ChaosCommand
{
    [Dependency] private readonly IAdminLogManager _adminLogger = default!;
    [Dependency] private readonly IChatManager _chat = default!;
    [Dependency] private readonly IEntityManager _entities = default!;

    /// <summary>
    /// Succeeds only with exactly one argument that float.TryParse accepts. Parsing follows the
    /// current culture.
    /// </summary>
    protected bool TryParseChaos(IConsoleShell shell,
        string[] args,
        [NotNullWhen(true)] out float? result)
    {
        result = null;

        if (args.Length != 1)
        {
            shell.WriteError("Incorrect number of arguments, pass one value");
            return false;
        }

        if (!float.TryParse(args[0], out var amount))
        {
            shell.WriteError("Unparseable chaos value");
            return false;
        }

        result = amount;

        return true;
    }

    /// <summary>
    /// Uses the first component the query yields. Any further SecretDoublePlusComponent instances
    /// are ignored.
    /// </summary>
    protected bool TryGetComponent(IConsoleShell shell, [NotNullWhen(true)] out SecretDoublePlusComponent? component)
    {
        component = null;
        var query = _entities.EntityQueryEnumerator<SecretDoublePlusComponent>();

        if (!query.MoveNext(out var comp))
        {
            shell.WriteError("SecretDoublePlus component not found");
            return false;
        }

        component = comp;

        return true;
    }

    protected void LogMessage(ICommonSession? player, string message)
    {
        // Example: with no player, as when run from the server console, the message reads "Server
        // set chaos score to 5".
        message = $"{(player != null ? $"{player:Player}" : "Server")} {message}";
        _adminLogger.Add(LogType.SecretDoublePlus, LogImpact.Medium, $"{message}");
        _chat.SendAdminAnnouncement($"SecretDoublePlus {message}");
    }
}

[AdminCommand(AdminFlags.Fun)]
public sealed class GetChaosCommand : ChaosCommand, IConsoleCommand
{
    public string Command => "getchaos";
    public string Description => "Prints the current chaos score to the console";
    public string Help => "getchaos";

    public void Execute(IConsoleShell shell, string argStr, string[] args)
    {
        if (!TryGetComponent(shell, out var component))
            return;

        shell.WriteLine($"Current secret double plus chaos score: {component.ChaosScore}");
    }
}

[AdminCommand(AdminFlags.Fun)]
public sealed class SetChaosCommand : ChaosCommand, IConsoleCommand
{
    public string Command => "setchaos";
    public string Description => "Sets the current chaos score to the given number";
    public string Help => "setchaos <number>";

    public void Execute(IConsoleShell shell, string argStr, string[] args)
    {
        // The argument is parsed before the component lookup, so bad input is reported even when
        // no component exists.
        if (!TryParseChaos(shell, args, out var chaos))
            return;

        if (!TryGetComponent(shell, out var component))
            return;

        LogMessage(shell.Player, $"set chaos score to {chaos}");

        // The new value is queued, so getchaos keeps showing the old score until the queue is
        // processed.
        component.PendingOperations.Enqueue(new ChaosOperation(ChaosOperationType.Set, chaos.Value));
    }
}
