using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Slasher.Components;

/// <summary>
///     Добавляется сущностям, по которым ползает слэшер.
///     Делает экран красненьким + дрожащим()
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class SlasherFearOverlayComponent : Component
{
    /// <summary>
    ///     Скорость затухания оверлея.
    /// </summary>
    [DataField]
    public float FadeSpeed = 1.5f;

    /// <summary>
    ///     Текущая интенсивность градиента.
    /// </summary>
    [DataField]
    public float BaseIntensity = 0.15f;
}
