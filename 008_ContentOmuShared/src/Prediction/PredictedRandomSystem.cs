/*
 * Creates a seeded Random for an entity by hashing its network id, its roll count and a caller
 * salt.
 */
using Content.Omu.Common.Prediction;
using Content.Shared.Random.Helpers;
using Robust.Shared.GameObjects;

namespace Content.Omu.Shared.Prediction;

public sealed class PredictedRandomSystem : CommonPredictedRandomSystem
{
    public override Random GetRandom(EntityUid uid, int salt = 0)
    {
        var comp = EnsureComp<PredictedRandomComponent>(uid);

        // The post-increment hashes the old count, so the first call uses 0 and the next uses 1,
        // giving different seeds.
        var seed = SharedRandomExtensions.HashCodeCombine(GetNetEntity(uid).Id, comp.Rolls++, salt);
        Dirty(uid, comp);

        return new Random(seed);
    }
}
