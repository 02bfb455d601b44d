/*
 * Multihit user condition holding an entity whitelist and a Blacklist flag, both read from data.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;
using Content.Shared.Whitelist;

namespace Content.Velrivo.Shared.Weapons.Multihit;

public sealed partial class MultihitUserWhitelistEvent : BaseMultihitUserConditionEvent
{
    /// <summary>
    /// Must be supplied in the data definition.
    /// </summary>
    [DataField(required: true)]
    public EntityWhitelist Whitelist;

    [DataField]
    public bool Blacklist;
}
