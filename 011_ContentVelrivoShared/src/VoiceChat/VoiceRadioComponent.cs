/*
 * Stores networked radio channel lists and a nullable selected channel for an entity, with
 * component state generated from the marked fields, and defines a serializable event carrying a
 * channel choice.
 */
using Content.Shared.Radio;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.VoiceChat
{
    [RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
    public sealed partial class VoiceRadioComponent : Component
    {
        [AutoNetworkedField]
        public List<ProtoId<RadioChannelPrototype>> Channels = new();

        [AutoNetworkedField]
        public ProtoId<RadioChannelPrototype>? Active;

        [AutoNetworkedField]
        public List<ProtoId<RadioChannelPrototype>> Receive = new();

        /// <summary>
        /// Component state is sent only to the owning player's session, so other clients never
        /// receive these lists.
        /// </summary>
        public override bool SendOnlyToOwner => true;
    }

    [Serializable, NetSerializable]
    public sealed class VoiceRadioSelectEvent : EntityEventArgs
    {
        /// <summary>
        /// May be null, like Active.
        /// </summary>
        public readonly ProtoId<RadioChannelPrototype>? Channel;

        public VoiceRadioSelectEvent(ProtoId<RadioChannelPrototype>? channel)
        {
            Channel = channel;
        }
    }
}
