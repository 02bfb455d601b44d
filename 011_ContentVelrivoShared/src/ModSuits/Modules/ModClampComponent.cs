/*
 * Networked component holding a clamp module's settings: an optional entity whitelist, a content
 * cap, grab and drop delays, a container ID and a sound.
 */
using System;
using Content.Shared.Whitelist;
using Robust.Shared.Audio;
using Robust.Shared.Containers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent, NetworkedComponent]
public sealed partial class ModClampComponent : Component
{
    [DataField]
    public EntityWhitelist? Whitelist;

    /// <summary>
    /// This is not a data field, so prototypes cannot set it, and default! leaves it null until
    /// code assigns it.
    /// </summary>
    [ViewVariables]
    public Container Container = default!;

    [DataField]
    public int MaxContents = 3;

    [DataField]
    public TimeSpan GrabDelay = TimeSpan.FromSeconds(2.5);

    [DataField]
    public TimeSpan DropDelay = TimeSpan.FromSeconds(1);

    [DataField]
    public string ContainerId = "mod-clamp";

    [DataField]
    public SoundSpecifier Sound = new SoundPathSpecifier("/Audio/Mecha/sound_mecha_hydraulic.ogg");
}
