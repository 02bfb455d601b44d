using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Changeling.Actions
{
    public sealed partial class ActionLastResortEvent : InstantActionEvent
    {
    }
}
