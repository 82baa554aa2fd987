/*
 * Wraps the FMOD event system as the game's audio services. BindServices must run first: it
 * creates and loads the event system, pushes the five channel settings to their categories and
 * registers the services; before that only the channel setters are guarded against the missing
 * system. Game code fetches and plays events, moves listeners and queues category fades, while
 * Update, once per frame, advances the priority-sorted music list and the fade list and then lets
 * the event system process everything.
 */
namespace Cyrotor.Unity.Audio
{
    using System.Collections;
    using System.Collections.Generic;
    using Cyrotor.Extensions;
    using Cyrotor.Unity.Framework;
    using FMOD;
    using UnityEngine;

    using Event = FMOD.Event;

    /// <summary>
    /// The audio service over the FMOD event system. It loads the project file at ProjectFilePath, whose events
    /// are named "project/group/event", keeps the five volume channels on their categories, fades categories and
    /// plays the layered musics: only the music of the lowest priority value is heard, the others wait until it
    /// stops. The event system is updated every frame.
    /// </summary>
    [Diagnostics.Tag("Audio")]
    public class AudioManager : Manager, IAudioService, IAudioEventService, IAudioLayeredMusicService, IAudioMusicService, IAudioSettings, IService
    {
        /// <summary>
        /// Resolved through the framework's Path.GetFullPath and read only in BindServices, so
        /// later changes have no effect.
        /// </summary>
        public string ProjectFilePath = "Public/Audio/Master.txt";

        /// <summary>
        /// Passed to the event system's init; read once in BindServices.
        /// </summary>
        public int MaximumChannels = 64;

        /// <summary>
        /// Looked up through GetCategoryByFmodName on every apply; a name the project lacks logs a
        /// warning and that channel is left as it is.
        /// </summary>
        public string MasterCategoryName = "master";

        public string MusicCategoryName = "Music";

        public string AmbianceCategoryName = "Ambiance";

        public string SFXCategoryName = "SFX";

        public string GUICategoryName = "GUI";

        /// <summary>
        /// Sorted by ascending priority key; index 0 is the only music Update advances.
        /// </summary>
        private readonly List<KeyValuePair<int, LayeredEvent>> musics = new List<KeyValuePair<int, LayeredEvent>>();

        /// <summary>
        /// Holds at most one fade per category, since SetCategoryVolume removes a category's fades
        /// before adding one.
        /// </summary>
        private readonly List<CategoryFade> fades = new List<CategoryFade>();

        /// <summary>
        /// Only stored and read back here; nothing in this class passes these values to the event
        /// system.
        /// </summary>
        private readonly Dictionary<uint, float> musicParameters = new Dictionary<uint, float>();

        private EventSystem eventSystem;

        /// <summary>
        /// Number of listeners registered so far, and so the id the next one receives.
        /// </summary>
        private int listenerCount;

        /// <summary>
        /// True only while focus is lost and MuteWhenLostFocus was set at that moment; it is folded
        /// into the master mute alone.
        /// </summary>
        private bool focusLost;

        /// <summary>
        /// Kept in [0, 1] by the setters and starting at full volume; they are held even before the
        /// event system exists.
        /// </summary>
        private float masterVolume = 1f;
        private float musicVolume = 1f;
        private float ambianceVolume = 1f;
        private float sfxVolume = 1f;
        private float guiVolume = 1f;
        private bool masterMute;
        private bool musicMute;
        private bool ambianceMute;
        private bool sfxMute;
        private bool guiMute;

        public bool MuteWhenLostFocus { get; set; }

        public float MasterVolume
        {
            get { return this.masterVolume; }
            // Clamp01 turns 1.5 into 1 and -0.2 into 0; the master channel is muted when either
            // the user mute or focus loss asks for it.
            set { this.masterVolume = Mathf.Clamp01(value); this.ApplyChannel(this.MasterCategoryName, this.masterVolume, this.masterMute || this.focusLost); }
        }

        public bool MasterMute
        {
            // Answers the user's mute, not the effective one that includes focus loss.
            get { return this.masterMute; }
            set { this.masterMute = value; this.ApplyChannel(this.MasterCategoryName, this.masterVolume, this.masterMute || this.focusLost); }
        }

        public float MusicVolume
        {
            get { return this.musicVolume; }
            // The other four channels ignore focus loss.
            set { this.musicVolume = Mathf.Clamp01(value); this.ApplyChannel(this.MusicCategoryName, this.musicVolume, this.musicMute); }
        }

        public bool MusicMute
        {
            get { return this.musicMute; }
            set { this.musicMute = value; this.ApplyChannel(this.MusicCategoryName, this.musicVolume, this.musicMute); }
        }

        public float AmbianceVolume
        {
            get { return this.ambianceVolume; }
            set { this.ambianceVolume = Mathf.Clamp01(value); this.ApplyChannel(this.AmbianceCategoryName, this.ambianceVolume, this.ambianceMute); }
        }

        public bool AmbianceMute
        {
            get { return this.ambianceMute; }
            set { this.ambianceMute = value; this.ApplyChannel(this.AmbianceCategoryName, this.ambianceVolume, this.ambianceMute); }
        }

        public float SFXVolume
        {
            get { return this.sfxVolume; }
            set { this.sfxVolume = Mathf.Clamp01(value); this.ApplyChannel(this.SFXCategoryName, this.sfxVolume, this.sfxMute); }
        }

        public bool SFXMute
        {
            get { return this.sfxMute; }
            set { this.sfxMute = value; this.ApplyChannel(this.SFXCategoryName, this.sfxVolume, this.sfxMute); }
        }

        public float GUIVolume
        {
            get { return this.guiVolume; }
            set { this.guiVolume = Mathf.Clamp01(value); this.ApplyChannel(this.GUICategoryName, this.guiVolume, this.guiMute); }
        }

        public bool GUIMute
        {
            get { return this.guiMute; }
            set { this.guiMute = value; this.ApplyChannel(this.GUICategoryName, this.guiVolume, this.guiMute); }
        }

        /// <summary>
        /// Starts the event system and loads the project; a project that fails to load is reported and the
        /// services are registered all the same, so that playing goes on with every event reported missing.
        /// </summary>
        public override IEnumerator BindServices()
        {
            yield return base.BindServices();
            Event_Factory.EventSystem_Create(ref this.eventSystem);
            // A failed init skips the load and leaves its own error in result for the report
            // below.
            RESULT result = this.eventSystem.init(this.MaximumChannels);
            if (result == RESULT.OK)
            {
                EventProject project = null;
                // The loaded project handle is not kept; events are found later by name through
                // the event system.
                result = this.eventSystem.load(Cyrotor.Unity.Framework.Path.GetFullPath(this.ProjectFilePath), ref project);
            }

            if (result != RESULT.OK)
            {
                this.SetLastError(ErrorState.MissingResources, "Failed to load the audio project '{0}': {1}", this.ProjectFilePath, Error.String(result));
            }

            // Pushes the volumes and mutes set before binding, which the setters could only store
            // while the event system was null.
            this.ApplyChannel(this.MasterCategoryName, this.masterVolume, this.masterMute);
            this.ApplyChannel(this.MusicCategoryName, this.musicVolume, this.musicMute);
            this.ApplyChannel(this.AmbianceCategoryName, this.ambianceVolume, this.ambianceMute);
            this.ApplyChannel(this.SFXCategoryName, this.sfxVolume, this.sfxMute);
            this.ApplyChannel(this.GUICategoryName, this.guiVolume, this.guiMute);
            Services.AddService<IAudioService>(this);
            Services.AddService<IAudioEventService>(this);
            Services.AddService<IAudioLayeredMusicService>(this);
            Services.AddService<IAudioMusicService>(this);
        }

        public EventCategory GetCategoryByFmodName(string categoryFmodName)
        {
            EventCategory category = null;
            RESULT result = this.eventSystem.getCategory(categoryFmodName, ref category);
            if (result != RESULT.OK)
            {
                Diagnostics.LogWarning("Can't get the audio category '{0}': {1}", categoryFmodName, Error.String(result));
                return null;
            }

            return category;
        }

        public void SetCategoryVolume(string categoryFmodName, float volume, float fadeDuration = 0f)
        {
            EventCategory category = this.GetCategoryByFmodName(categoryFmodName);
            if (category == null)
            {
                return;
            }

            // Cancels any running fade on the category first, so an instant set or a new fade is
            // not overwritten by an older fade in Update.
            this.fades.RemoveAll(fade => fade.Category == category);
            if (fadeDuration <= 0f)
            {
                category.setVolume(volume);
                return;
            }

            CategoryFade categoryFade = new CategoryFade { Category = category, To = volume, Duration = fadeDuration };
            // The fade starts from the category's current volume, including a value left by a
            // cancelled fade; fading 1 to 0 over 2 s gives 0.75 after 0.5 s.
            category.getVolume(ref categoryFade.From);
            this.fades.Add(categoryFade);
        }

        public EventGroup LoadEventData(StaticString eventGroupName)
        {
            EventGroup group = null;
            // Passing true asks the event system to load the group's event data.
            RESULT result = this.eventSystem.getGroup(eventGroupName, true, ref group);
            if (result != RESULT.OK)
            {
                Diagnostics.LogWarning("Can't load the audio group '{0}': {1}", eventGroupName, Error.String(result));
                return null;
            }

            return group;
        }

        public void FreeEventData(StaticString eventGroupName)
        {
            EventGroup group = null;
            // False here looks the group up without loading its data; a missing group is skipped
            // without a report.
            if (this.eventSystem.getGroup(eventGroupName, false, ref group) == RESULT.OK)
            {
                group.freeEventData();
            }
        }

        public int RegisterListener(AudioReceiver audioListener)
        {
            // Asks for one listener more than are registered; with two registered this sets three
            // and returns id 2. On failure the count is unchanged and -1 is returned.
            RESULT result = this.eventSystem.set3DNumListeners(this.listenerCount + 1);
            if (result != RESULT.OK)
            {
                Diagnostics.LogError("Can't add an audio listener: {0}", Error.String(result));
                return -1;
            }

            return this.listenerCount++;
        }

        public void Set3DListenerAttributes(int listenerId, Vector3 position, Vector3 velocity, Vector3 forward, Vector3 up)
        {
            // Unity's vectors are copied field by field into FMOD's layout, keeping the same axes.
            VECTOR fmodPosition = position.ToFmodVector();
            VECTOR fmodVelocity = velocity.ToFmodVector();
            VECTOR fmodForward = forward.ToFmodVector();
            VECTOR fmodUp = up.ToFmodVector();
            this.eventSystem.set3DListenerAttributes(listenerId, ref fmodPosition, ref fmodVelocity, ref fmodForward, ref fmodUp);
        }

        public void SetAmbientReverb(StaticString reverbPresetName)
        {
            REVERB_PROPERTIES properties = new REVERB_PROPERTIES();
            // A missing preset and a failed apply end in the same warning, since result carries
            // whichever step failed.
            RESULT result = this.eventSystem.getReverbPreset(reverbPresetName, ref properties);
            if (result == RESULT.OK)
            {
                result = this.eventSystem.setReverbAmbientProperties(ref properties);
            }

            if (result != RESULT.OK)
            {
                Diagnostics.LogWarning("Can't set the ambient reverb '{0}': {1}", reverbPresetName, Error.String(result));
            }
        }

        /// <summary>
        /// A name the project does not hold is reported and answers null.
        /// </summary>
        public Event Get2DEvent(StaticString eventName, EVENT_MODE mode)
        {
            // A null or empty name answers null quietly, with no warning, unlike a name the
            // project lacks.
            if (StaticString.IsNullOrEmpty(eventName))
            {
                return null;
            }

            Event fmodEvent = null;
            RESULT result = this.eventSystem.getEvent(eventName, mode, ref fmodEvent);
            if (result != RESULT.OK)
            {
                Diagnostics.LogWarning("Can't get the audio event '{0}': {1}", eventName, Error.String(result));
                return null;
            }

            return fmodEvent;
        }

        public Event Get3DEvent(StaticString eventName, EVENT_MODE mode, VECTOR position, VECTOR velocity, VECTOR orientation)
        {
            Event fmodEvent = this.Get2DEvent(eventName, mode);
            if (fmodEvent != null)
            {
                // Position, velocity and orientation are set only on an event that was found.
                fmodEvent.set3DAttributes(ref position, ref velocity, ref orientation);
            }

            return fmodEvent;
        }

        public Event Get3DEvent(StaticString eventName, EVENT_MODE mode, Vector3 position, Vector3 velocity, Vector3 orientation)
        {
            return this.Get3DEvent(eventName, mode, position.ToFmodVector(), velocity.ToFmodVector(), orientation.ToFmodVector());
        }

        public void PlayEvent(Event fmodEvent)
        {
            // A null event, as Get2DEvent answers for a missing name, is ignored here since it was
            // already reported.
            if (fmodEvent == null)
            {
                return;
            }

            RESULT result = fmodEvent.start();
            if (result != RESULT.OK)
            {
                Diagnostics.LogWarning("Can't play an audio event: {0}", Error.String(result));
            }
        }

        public Event Play2DEvent(StaticString eventName)
        {
            Event fmodEvent = this.Get2DEvent(eventName, EVENT_MODE.DEFAULT);
            // The event is returned whether or not start succeeded, so the caller can still stop
            // it.
            this.PlayEvent(fmodEvent);
            return fmodEvent;
        }

        public Event Play3DEvent(StaticString eventName, Vector3 position, Vector3 velocity, Vector3 orientation)
        {
            Event fmodEvent = this.Get3DEvent(eventName, EVENT_MODE.DEFAULT, position, velocity, orientation);
            this.PlayEvent(fmodEvent);
            return fmodEvent;
        }

        /// <summary>
        /// A silent stop does not report a failure.
        /// </summary>
        public void StopEvent(Event fmodEvent, bool immediate = true, bool silent = false)
        {
            if (fmodEvent == null)
            {
                return;
            }

            RESULT result = fmodEvent.stop(immediate);
            if (result != RESULT.OK && !silent)
            {
                Diagnostics.LogWarning("Can't stop an audio event: {0}", Error.String(result));
            }
        }

        public float GetParameterValue(uint audioParameterID)
        {
            float value;
            // An id never set reads as 0, the default TryGetValue leaves.
            this.musicParameters.TryGetValue(audioParameterID, out value);
            return value;
        }

        public void SetParameterValue(uint audioParameterID, float value)
        {
            this.musicParameters[audioParameterID] = value;
        }

        /// <summary>
        /// The project has events and no music cues, so a cue is reported and not played.
        /// </summary>
        public void Play(uint audioCueID)
        {
            Diagnostics.LogWarning("Can't play the music cue {0}: the audio project holds no music cues.", audioCueID);
        }

        public void Stop(uint audioCueID)
        {
            Diagnostics.LogWarning("Can't stop the music cue {0}: the audio project holds no music cues.", audioCueID);
        }

        /// <summary>
        /// Plays the layered music definition under musicName, in place of a music of that name. The music of the
        /// lowest priority value is heard; among equal ones the latest.
        /// </summary>
        public LayeredEvent PlayLayeredMusic(StaticString layeredMusicDefinitionReference, StaticString musicName, int priority)
        {
            IDatabase<LayeredMusicDefinition> definitions = Databases.GetDatabase<LayeredMusicDefinition>(false);
            LayeredMusicDefinition definition = definitions != null ? definitions.GetValue(layeredMusicDefinitionReference) : null;
            if (definition == null)
            {
                Diagnostics.LogError("Can't find the layered music '{0}'.", layeredMusicDefinitionReference);
                return null;
            }

            // Stopping a music of the same name first keeps names unique in the list, which
            // StopMusic relies on when it removes only the first match.
            this.StopMusic(musicName);
            LayeredEvent music = new LayeredEvent(definition, musicName);
            // Inserting before the first entry with an equal or higher key keeps the list sorted
            // and puts the newest of equal priorities first: with keys [1, 3], a new 3 goes to
            // index 1, while a new 5 finds none and is appended.
            int index = this.musics.FindIndex(entry => entry.Key >= priority);
            this.musics.Insert(index < 0 ? this.musics.Count : index, new KeyValuePair<int, LayeredEvent>(priority, music));
            return music;
        }

        public void StopMusic(StaticString musicName)
        {
            int index = this.musics.FindIndex(entry => entry.Value.Name == musicName);
            if (index >= 0)
            {
                this.musics[index].Value.Stop(false);
                this.musics.RemoveAt(index);
            }
        }

        public void StopAllMusics()
        {
            // Clearing after the loop, not inside it, avoids changing the list while it is
            // enumerated.
            foreach (KeyValuePair<int, LayeredEvent> entry in this.musics)
            {
                entry.Value.Stop(false);
            }

            this.musics.Clear();
        }

        protected virtual void OnApplicationFocus(bool focused)
        {
            // Regaining focus always clears it; losing focus sets it only if MuteWhenLostFocus is
            // on.
            this.focusLost = !focused && this.MuteWhenLostFocus;
            // Reassigning the stored mute reapplies the master channel with the new focus state
            // without changing the user's choice.
            this.MasterMute = this.masterMute;
        }

        protected virtual void Update()
        {
            // Unscaled times keep musics and fades moving while Time.timeScale is 0.
            float time = Time.realtimeSinceStartup;
            float deltaTime = Time.unscaledDeltaTime;
            // Walking backwards lets RemoveAt drop an entry without skipping the next. Every music
            // behind the head is stopped each frame but stays listed; when the head ends it is
            // removed, and the next entry becomes index 0 and is advanced from the following
            // frame.
            for (int index = this.musics.Count - 1; index >= 0; index--)
            {
                LayeredEvent music = this.musics[index].Value;
                if (index > 0)
                {
                    music.Stop(false);
                }
                else if (!music.Update(this, time, deltaTime))
                {
                    music.Stop(false);
                    this.musics.RemoveAt(index);
                }
            }

            for (int index = this.fades.Count - 1; index >= 0; index--)
            {
                CategoryFade fade = this.fades[index];
                fade.Elapsed += deltaTime;
                // Duration is always above 0 here, because SetCategoryVolume never queues a fade
                // of zero or negative length.
                float progress = Mathf.Clamp01(fade.Elapsed / fade.Duration);
                fade.Category.setVolume(Mathf.Lerp(fade.From, fade.To, progress));
                if (progress >= 1f)
                {
                    this.fades.RemoveAt(index);
                }
            }

            // Runs after the music and fade changes so the event system processes them in this
            // frame.
            this.eventSystem.update();
        }

        /// <summary>
        /// Before the event system starts, the channel is only kept: BindServices applies it.
        /// </summary>
        private void ApplyChannel(string categoryName, float volume, bool mute)
        {
            if (this.eventSystem == null)
            {
                return;
            }

            EventCategory category = this.GetCategoryByFmodName(categoryName);
            if (category != null)
            {
                category.setVolume(volume);
                category.setMute(mute);
            }
        }

        /// <summary>
        /// A class, not a struct, so Update's change to Elapsed on the fetched entry persists in
        /// the list.
        /// </summary>
        private class CategoryFade
        {
            public EventCategory Category;
            public float From;
            public float To;
            public float Duration;
            /// <summary>
            /// Seconds of unscaled time since the fade was queued; starts at 0.
            /// </summary>
            public float Elapsed;
        }
    }
}
