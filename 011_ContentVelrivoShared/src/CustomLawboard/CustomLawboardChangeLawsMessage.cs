/*
 * Bound user interface message carrying a list of silicon laws and a popup flag, both set through
 * the constructor.
 */
using Content.Shared.Silicons.Laws;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.CustomLawboard;

[Serializable, NetSerializable]
public sealed class CustomLawboardChangeLawsMessage(List<SiliconLaw> laws, bool popup) : BoundUserInterfaceMessage
{
    public List<SiliconLaw> Laws { get; } = laws;
    public bool Popup = popup;
}
