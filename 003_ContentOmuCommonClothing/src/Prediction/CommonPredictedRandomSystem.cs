namespace Content.Omu.Common.Prediction;

/// <summary>
/// Random numbers that the client and the server draw alike for an entity.
/// </summary>
public abstract class CommonPredictedRandomSystem : EntitySystem
{
    public abstract Random GetRandom(EntityUid uid, int salt = 0);
}
