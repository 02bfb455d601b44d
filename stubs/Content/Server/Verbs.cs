// Stand-in for the base game's server verbs: Content.Server.Verbs (verbs of one type collected from the target, run by their action).
namespace Content.Server.Verbs
{
    using Content.Shared.Verbs;

    public sealed class VerbSystem : EntitySystem
    {
        public override void Initialize()
        {
            base.Initialize();
            SubscribeNetworkEvent<ExecuteVerbEvent>(OnExecute);
        }

        private void OnExecute(ExecuteVerbEvent args, EntitySessionEventArgs session)
        {
            if (session.SenderSession.AttachedEntity is not { } user || !TryGetEntity(args.Target, out var target)
                || !GetLocalVerbs(target.Value, user, args.RequestedVerb.GetType()).TryGetValue(args.RequestedVerb, out var verb) || verb.Disabled)
                return;
            ExecuteVerb(verb, user, target.Value);
        }

        /// <summary>The verbs of the given type that the target offers the user.</summary>
        public SortedSet<Verb> GetLocalVerbs(EntityUid target, EntityUid user, Type type, bool force = false)
        {
            var ev = (EntityEventArgs) Activator.CreateInstance(typeof(GetVerbsEvent<>).MakeGenericType(type), user, target, null, true, true, true)!;
            RaiseLocalEvent(target, (object) ev);
            var verbs = (System.Collections.IEnumerable) ev.GetType().GetField("Verbs")!.GetValue(ev)!;
            return new SortedSet<Verb>(verbs.Cast<Verb>());
        }

        public void ExecuteVerb(Verb verb, EntityUid user, EntityUid target, bool forced = false) => verb.Act?.Invoke();
    }
}
