namespace Content.Omu.Shared.IoC;

public static class SharedOmuContentIoC
{
    /// <summary>
    /// Registers what Omu shared code resolves through IoC and nothing else provides. It resolves only engine
    /// services (timing, network, prototypes), which the engine registers itself, so there is nothing to add yet.
    /// </summary>
    public static void Register()
    {
    }
}
