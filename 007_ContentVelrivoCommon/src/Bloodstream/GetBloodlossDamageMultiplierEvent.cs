/*
 * Event arguments holding a bloodloss damage multiplier, starting at 1, that handlers can adjust.
 */
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Common.Bloodstream;

public sealed class GetBloodlossDamageMultiplierEvent(float multiplier = 1f) : EntityEventArgs
{
    public float Multiplier = multiplier;
}
