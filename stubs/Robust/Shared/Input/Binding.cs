// Stand-in for the engine's input binding: Robust.Shared.Input and .Input.Binding (key functions bound to server-side handlers per system).
using Robust.Shared.Map;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;

namespace Robust.Shared.Input
{
    public readonly record struct BoundKeyFunction(string FunctionName)
    {
        public static implicit operator BoundKeyFunction(string name) => new(name);
    }
}

namespace Robust.Shared.Input.Binding
{
    public abstract class InputCmdHandler
    {
        /// <summary>Handles a press from a session at coordinates on an entity; true stops later handlers.</summary>
        public abstract bool HandleCmdMessage(ICommonSession? session, EntityCoordinates coordinates, EntityUid uid);
    }

    public delegate bool PointerInputCmdDelegate(ICommonSession? session, EntityCoordinates coords, EntityUid uid);

    public sealed class PointerInputCmdHandler(PointerInputCmdDelegate callback, bool ignoreUp = true, bool outsidePrediction = false) : InputCmdHandler
    {
        public override bool HandleCmdMessage(ICommonSession? session, EntityCoordinates coordinates, EntityUid uid) => callback(session, coordinates, uid);
    }

    /// <summary>The handlers bound to each key function, in order, by the type that registered them.</summary>
    public static class CommandBinds
    {
        private static readonly List<(Type Owner, BoundKeyFunction Function, InputCmdHandler Handler)> Binds = new();

        public static BindingsBuilder Builder => new();

        public static void Unregister<TOwner>() => Binds.RemoveAll(b => b.Owner == typeof(TOwner));

        /// <summary>Runs the handlers bound to a key function, as a client's press would; true when one handled it.</summary>
        public static bool Dispatch(BoundKeyFunction function, ICommonSession? session, EntityCoordinates coordinates, EntityUid uid)
        {
            foreach (var bind in Binds.Where(b => b.Function == function).ToList())
            {
                if (bind.Handler.HandleCmdMessage(session, coordinates, uid))
                    return true;
            }
            return false;
        }

        public sealed class BindingsBuilder
        {
            private readonly List<(BoundKeyFunction Function, InputCmdHandler Handler, bool First)> _binds = new();

            /// <summary>Binds a handler to run before those of the given types.</summary>
            public BindingsBuilder BindBefore(BoundKeyFunction function, InputCmdHandler handler, params Type[] before)
            {
                _binds.Add((function, handler, true));
                return this;
            }

            public BindingsBuilder Bind(BoundKeyFunction function, InputCmdHandler handler)
            {
                _binds.Add((function, handler, false));
                return this;
            }

            public void Register<TOwner>()
            {
                foreach (var (function, handler, first) in _binds)
                {
                    if (first)
                        Binds.Insert(0, (typeof(TOwner), function, handler));
                    else
                        Binds.Add((typeof(TOwner), function, handler));
                }
            }
        }
    }
}
