using System;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Electrocution;

/// <summary>
/// Used for delaying explosion on explosive shocking.
/// </summary>
[RegisterComponent]
public sealed partial class ExplosiveShockIgnitedComponent : Component
{
    /// <summary>
    /// The moment the delayed explosion should go off, not a delay length.
    /// </summary>
    public TimeSpan ExplodeAt;
}
