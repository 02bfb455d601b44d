using Content.Velrivo.Shared.Redial;

namespace Content.Velrivo.Server.Redial;

/// <summary>
/// The server's redial manager: it makes <see cref="MsgRedial"/> known to the network.
/// </summary>
public sealed class RedialManager : SharedRedialManager
{
    public override void Initialize()
    {
        base.Initialize();
        _netManager.RegisterNetMessage<MsgRedial>();
    }
}
