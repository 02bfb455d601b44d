/*
 * A one-member byte enum marked for network serialization, so it can be sent as a UI key.
 */
using Robust.Shared.Serialization;

namespace Content.Omu.Common.Billiards;

[Serializable, NetSerializable]
public enum BilliardsUiKey : byte
{
    Key,
}
