/*
 * Declares an empty abstract entity system; being abstract, it runs only through a derived class,
 * which supplies all behavior.
 */
using Content.Shared.Damage;
using Content.Shared.Mobs.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Physics;
using Robust.Shared.Physics.Components;
using Robust.Shared.Physics.Shapes;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Utility;

namespace Content.Velrivo.Shared.Blob;

public abstract class SharedBlobCoreActionSystem : EntitySystem
{
}
