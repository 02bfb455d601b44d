using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Silicon.AiCameraWarping;

/// <summary>
/// The camera an AI asks to warp to.
/// </summary>
[Serializable, NetSerializable]
public sealed class CameraWarpActionEvent(NetEntity target)
{
    public readonly NetEntity Target = target;
}
