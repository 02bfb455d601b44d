/*
 * Abstract base holding an injected network manager; after injection, PostInject runs the
 * overridable Initialize, which is empty by default.
 */
using Robust.Shared.Network;
using Robust.Shared.IoC;

namespace Content.Velrivo.Shared.Redial;

public abstract class SharedRedialManager : IPostInjectInit
{
    [Dependency] protected INetManager _netManager = default!;

    public virtual void Initialize() { }
    public void PostInject() => Initialize();
}
