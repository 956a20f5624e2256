/*
 * Combines a base set of master, voice, music and effects volumes with any number of extra mixer
 * sets by multiplying them channel by channel, then pushes the product to ChannelGroupManager.
 * Every change (adding, removing or replacing the base) recomputes immediately through Mix. Only
 * extra sets whose Enabled is true take part; the base set's Enabled is never read.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelneTia.src.FMOD
{
    public class VolumeMixer
    {
        #region Properties

        private MixerSet _baseMixerSet;
        private List<MixerSet> _aditionalMixers = new List<MixerSet>();

        public struct MixerSet
        {
            public bool Enabled;
            public float MasterVolume, VoiceVolume, MusicVolume, EffectsVolume;

            /// <summary>
            /// Multiplies each channel separately; Enabled is not copied into the product.
            /// </summary>
            public static MixerSet operator *(MixerSet m1, MixerSet m2)
            {
                return new MixerSet
                {
                    EffectsVolume = m1.EffectsVolume * m2.EffectsVolume,
                    MasterVolume = m1.MasterVolume * m2.MasterVolume,
                    VoiceVolume = m1.VoiceVolume * m2.VoiceVolume,
                    MusicVolume = m1.MusicVolume * m2.MusicVolume
                };
            }
        }

        #endregion

        public VolumeMixer(MixerSet baseMixer)
        {
            _baseMixerSet = baseMixer;
        }

        /// <summary>
        /// The parameter order here (master, voices, effects, music) differs from SetBaseMixer's
        /// (master, music, voice, effects).
        /// </summary>
        public VolumeMixer(float master, float voices, float effects, float music)
        {
            _baseMixerSet = new MixerSet()
            {
                MasterVolume = master,
                EffectsVolume = effects,
                VoiceVolume = voices,
                MusicVolume = music
            };
        }

        /// <summary>
        /// Adds new Mixer object to collection and computes necessary changes.
        /// </summary>
        /// <param name="set">Mixer to add.</param>
        public void AddMixerSet(MixerSet set)
        {
            // The set is stored as a struct copy, so later changes to the caller's variable,
            // including Enabled, have no effect; adding the same values twice multiplies them in
            // twice.
            _aditionalMixers.Add(set);
            Mix();
        }

        /// <summary>
        /// Removes a Mixer and recalculates diferences
        /// </summary>
        public void RemoveMixerSet(MixerSet set)
        {
            // Removes the first stored set whose fields all equal the argument, one copy per call;
            // an unmatched set changes nothing, but Mix still runs.
            _aditionalMixers.Remove(set);
            Mix();
        }

        /// <summary>
        /// Set a new Base Mixer.
        /// </summary>
        public void SetBaseMixer(float MasterVolume, float MusicVolume, float VoiceVolume, float EffectsVolume)
        {
            _baseMixerSet = new MixerSet()
            {
                MasterVolume = MasterVolume,
                EffectsVolume = EffectsVolume,
                VoiceVolume = VoiceVolume,
                MusicVolume = MusicVolume
            };
            Mix();
        }

        public void SetBaseMixer(MixerSet mixer)
        {
            _baseMixerSet = mixer;
            Mix();
        }

        public MixerSet GetBaseMixer()
        {
            return _baseMixerSet;
        }

        /// <summary>
        /// Mixes all mixers that are currently enabled and calculates its volume.
        /// </summary>
        public void Mix()
        {
            //Mix all aditional Mixers:
            var mixersToMix = _aditionalMixers.Where(m => m.Enabled == true).ToList();

            // With no enabled extras, an all-ones set keeps the base unchanged. Example: base
            // music 0.8 with two enabled extras at 0.5 gives 0.8 × 0.25 = 0.2.
            MixerSet mixedAdtMixers = mixersToMix.Count == 0 ? new MixerSet() { EffectsVolume = 1.0f, MasterVolume = 1.0f, MusicVolume = 1.0f, VoiceVolume = 1.0f } : mixersToMix.Aggregate((x, y) => x * y);

            MixerSet finalMixer = _baseMixerSet * mixedAdtMixers;

            //Sets the volumes of the desired channel groups.
            ChannelGroupManager.MasterVolume = finalMixer.MasterVolume;
            ChannelGroupManager.MusicVolume = finalMixer.MusicVolume;
            ChannelGroupManager.VoiceVolume = finalMixer.VoiceVolume;
            ChannelGroupManager.FX_Volume = finalMixer.EffectsVolume;
        }
    }
}
