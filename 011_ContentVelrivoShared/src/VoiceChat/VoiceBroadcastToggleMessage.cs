using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.VoiceChat;

/// <summary>
/// BUI message for <see cref="VoiceBroadcastConsoleComponent"/> clients.
/// </summary>
[Serializable, NetSerializable]
public sealed class VoiceBroadcastToggleMessage : BoundUserInterfaceMessage;
