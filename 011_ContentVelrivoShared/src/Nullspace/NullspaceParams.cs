/*
 * Holds the tuning constants for nullspace: cell and view sizes, movement and stamina rates,
 * stride and noise figures, the clown's spawn, speed and sight limits, light-disturbance ranges,
 * and the darkness ramp. Darkness converts game time into a 0–1 level.
 */
using System;

namespace Content.Velrivo.Shared.Nullspace;

/// <summary>
/// Shared numeric parameters for nullspace.
/// </summary>
public static class NullspaceParams
{
    /// <summary>
    /// Cell is the divisor the mover uses to scale speeds.
    /// </summary>
    public const float Cell = 2.5f;
    public const float WallHeight = 2.5f;
    public const float Eye = 1.6f;
    /// <summary>
    /// Cells per chunk side for the maze. Its half, 8, is the side of the maze's tree grid.
    /// </summary>
    public const int Chunk = 16;

    public const float Walk = 2f;
    public const float Sprint = 4.2f;
    public const float ExhaustedWalk = 1.7f;
    /// <summary>
    /// Stamina runs from 0 to 1 and these rates are per second. A full bar drains in 5 s of
    /// sprinting.
    /// </summary>
    public const float StaminaDrain = 0.2f;
    public const float StaminaRegenMoving = 0.15f;
    public const float StaminaRegenStill = 0.25f;
    /// <summary>
    /// Sprinting unlocks again at this level after exhaustion.
    /// </summary>
    public const float ExhaustedUntil = 0.3f;
    /// <summary>
    /// Rate of the mover's exponential velocity easing.
    /// </summary>
    public const float MoveDamp = 10f;

    public const float WalkStride = 0.75f;
    public const float SprintStride = 1.1f;
    public const float NoiseWalk = 5f;
    public const float NoiseSprint = 15f;
    public const float NoiseCreep = 2f;

    public const float ClownSpawnMin = 55f;
    public const float ClownSpawnMax = 70f;
    public const int ClownSpawnPathMin = 22;
    public const int ClownSpawnPathMax = 34;
    public const float ClownHuntSpeed = 1.8f;
    public const float ClownSearchSpeed = 2.5f;
    public const float ClownChaseSpeed = 3f;
    public const float ClownChaseRampPerMin = 0.15f;
    public const float ClownChaseSpeedCap = 4.6f;
    public const float ClownSightRange = 30f;
    public const float ClownCatchRange = 0.8f;
    public const float ClownLoseSightAfter = 1.5f;
    public const float ClownSearchTime = 12f;
    public const float ClownHuntRefresh = 18f;
    public const float ClownHeight = 2.1f;
    public const float ClownStride = 0.9f;

    public const float LightDisturbRange = 6.5f;
    public const float LightKillRange = 3.2f;
    public const float LightCalmRange = 9f;
    public const float LightKillChance = 0.45f;
    public const float LightActiveRange = 32f;

    // Darkness ramps linearly into a power cut over 7 minutes, starting after the first minute.
    public const float DarknessStart = 60f;
    /// <summary>
    /// Darkness is 0 before DarknessStart and rises linearly to 1 over this span. At 270 s it is
    /// (270 - 60) / 420 = 0.5.
    /// </summary>
    public const float DarknessDuration = 420f;
    /// <summary>
    /// These values scale darkness into the hashed chances that a fixture reads as dead, or that a
    /// lit fixture reads as flickering. At full darkness the chances are 0.75 and 0.5.
    /// </summary>
    public const float DarknessDeadLights = 0.75f;
    public const float DarknessFlickerLights = 0.5f;
    public const float DarknessFlashlightDim = 0.6f;

    /// <summary>Darkness at a game time, 0 (lit) to 1 (power cut).</summary>
    public static float Darkness(float gameSeconds) =>
        Math.Clamp((gameSeconds - DarknessStart) / DarknessDuration, 0f, 1f);
}
