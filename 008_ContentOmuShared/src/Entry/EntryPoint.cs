/*
 * Shared entry point that injects its dependencies during pre-init, then registers shared content
 * IoC services.
 */
using Content.Omu.Shared.IoC;
using Robust.Shared.ContentPack;
using Robust.Shared.IoC;

namespace Content.Omu.Shared.Entry;

public sealed class EntryPoint : GameShared
{
    public override void PreInit()
    {
        IoCManager.InjectDependencies(this);
        SharedOmuContentIoC.Register();
    }
}
