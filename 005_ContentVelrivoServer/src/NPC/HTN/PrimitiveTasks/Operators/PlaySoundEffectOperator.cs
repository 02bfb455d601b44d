/*
 * Plays the configured sound at the NPC owner and, when a named preset is found among the audio
 * system's auxiliaries, applies it to the sound just played; the operator finishes within one
 * update.
 */
using Content.Server.NPC;
using Content.Server.NPC.HTN;
using Content.Server.NPC.HTN.PrimitiveTasks;
using Robust.Shared.Audio;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.NPC.HTN.PrimitiveTasks.Operators;

public sealed partial class PlaySoundEffectOperator : HTNOperator
{
    /// <summary>
    /// Assigned in Initialize, which must run before Update.
    /// </summary>
    private SharedAudioSystem _audio = null!;
    [DataField (required:true)]
    public SoundSpecifier Sound;
    [DataField]
    public ProtoId<AudioPresetPrototype>? Effect;
    public override void Initialize(IEntitySystemManager sysManager)
    {
        base.Initialize(sysManager);
        _audio = sysManager.GetEntitySystem<SharedAudioSystem>();
    }

    public override HTNOperatorStatus Update(NPCBlackboard blackboard, float frameTime)
    {
        // If PlayPvs returns null, no effect is applied.
        if(_audio.PlayPvs(Sound, blackboard.GetValue<EntityUid>(
           NPCBlackboard.Owner))
           is {} sp)
        {
            if(Effect is {} fx
               && _audio.Auxiliaries.TryGetValue(fx, out var aux))
            {
                _audio.SetAuxiliary(sp.Item1, sp.Item2, aux);
            }
        }
        // Finished is returned even when playback fails.
        return HTNOperatorStatus.Finished;
    }
}
