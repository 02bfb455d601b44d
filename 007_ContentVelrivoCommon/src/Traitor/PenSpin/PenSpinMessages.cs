/*
 * Two network-serializable bound user interface messages: one carries an integer degree, the other
 * carries no data.
 */
using System;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Common.Traitor.PenSpin;

[NetSerializable, Serializable]
public sealed class PenSpinSubmitDegreeMessage(int degree) : BoundUserInterfaceMessage
{
    /// <summary>
    /// Set from the constructor argument; it has no setter.
    /// </summary>
    public int Degree { get; } = degree;
}

[NetSerializable, Serializable]
public sealed class PenSpinResetMessage : BoundUserInterfaceMessage;
