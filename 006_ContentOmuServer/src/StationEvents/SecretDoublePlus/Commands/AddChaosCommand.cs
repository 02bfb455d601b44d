/*
 * Admin console command that validates a chaos amount, finds the director's component, logs the
 * change, then queues an Add operation for the system to apply.
 */
using Content.Server.Administration;
using Content.Shared.Administration;
using Robust.Shared.Console;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus.Commands
{
    [AdminCommand(AdminFlags.Fun)]
    public sealed class AddChaosCommand : ChaosCommand, IConsoleCommand
    {
        public string Command => "addchaos";
        public string Description => "Adds chaos (positive or negative) to the current chaos score";
        public string Help => "addchaos <number>";

        public void Execute(IConsoleShell shell, string argStr, string[] args)
        {
            if (!TryParseChaos(shell, args, out var chaos))
                return;

            if (!TryGetComponent(shell, out var secretDoublePlus))
                return;

            LogMessage(shell.Player, $"added {chaos} chaos score");

            // Queued rather than added directly, so the change applies when the system's next
            // active tick drains the queue.
            secretDoublePlus.PendingOperations.Enqueue(new(ChaosOperationType.Add, chaos.Value));
        }
    }
}
