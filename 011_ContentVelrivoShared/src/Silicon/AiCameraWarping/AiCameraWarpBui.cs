/*
 * Holds the network-serializable data for a camera-warp UI: the server sends a state listing
 * cameras, each a display name and networked entity, and the client answers with a warp message
 * wrapping an action event or an empty refresh request.
 */
using Robust.Shared.GameObjects; // EntityUid, NetEntity -> 用于绑定相机实体
using Robust.Shared.Serialization; // Serializble,NetSerializable -> 用于网络传输
using System.Collections.Generic; // List -> 用于传输相机列表

namespace Content.Velrivo.Shared.Silicon.AiCameraWarping;

[Serializable, NetSerializable]
public record struct CameraWarpData : IEquatable<CameraWarpData>
{
    public string DisplayName;

    public NetEntity NetEntityUid;

    /// <summary>
    /// Calling new CameraWarpData() gives an empty name and an invalid entity rather than a null
    /// name.
    /// </summary>
    public CameraWarpData()
    {
        DisplayName = string.Empty;
        NetEntityUid = NetEntity.Invalid;
    }
}

/// <summary>
/// UI的状态
/// </summary>
[Serializable, NetSerializable]
public sealed class CameraWarpBuiState : BoundUserInterfaceState
{
    public List<CameraWarpData> CameraList;

    public CameraWarpBuiState(List<CameraWarpData> camList)
    {
        // The caller's list is stored as is, not copied.
        CameraList = camList;
    }
}

/// <summary>
/// 玩家使用UI将自己转移到目标相机的行为
/// </summary>
[Serializable, NetSerializable]
public sealed class CameraWarpActionMessage(CameraWarpActionEvent camWarpAction) : BoundUserInterfaceMessage
{
    public readonly CameraWarpActionEvent WarpAction = camWarpAction;
}

/// <summary>
/// UI 刷新的消息
/// </summary>
[Serializable, NetSerializable]
public sealed class CameraWarpRefreshActionMessage : BoundUserInterfaceMessage { };
