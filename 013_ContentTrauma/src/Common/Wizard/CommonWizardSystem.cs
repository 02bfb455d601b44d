/*
 * Abstract entity system declaring two checks on a nullable entity; NotNullWhen(true) tells the
 * compiler the argument is non-null whenever a check returns true.
 */
using System.Diagnostics.CodeAnalysis;

namespace Content.Trauma.Common.Wizard;

public abstract class CommonWizardSystem : EntitySystem
{
    public abstract bool IsChunni([NotNullWhen(true)] EntityUid? eyepatch);

    public abstract bool IsMovementBlocked([NotNullWhen(true)] EntityUid? wizard);
}
