/*
 * Plays the events listed in a LayeredEventDefinition one after another in random order, with a
 * set of EventLayers easing parameters on whichever event is current. Update runs every frame. It
 * drops an instance FMOD does not report as valid, then updates every layer. Once the previous
 * event's length plus a random pause has passed, it stops that event and starts another name taken
 * from remainingThemes. The list refills when empty on the first pass or, with IsRepeat, after
 * every pass. Stop resets the timing so the next Update starts a new event at once.
 */
namespace Cyrotor.Unity.Audio
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class LayeredEvent
    {
        public StaticString Name { get; private set; }

        /// <summary>
        /// Same EventLayer objects as eventLayers, keyed by layer name for the getter and setter
        /// below.
        /// </summary>
        private readonly Dictionary<StaticString, EventLayer> eventLayerByNames = new Dictionary<StaticString, EventLayer>();

        private readonly LayeredEventDefinition definition;

        private readonly EventLayer[] eventLayers;

        private FMOD.Event fmodEventCurrentTheme;

        private StaticString fmodEventCurrentThemeName;

        private float lastThemePlayedTime;

        /// <summary>
        /// Names not yet played in the current pass. Each started name is removed, so none repeats
        /// until the list refills.
        /// </summary>
        private readonly List<StaticString> remainingThemes = new List<StaticString>();

        /// <summary>
        /// Seconds after lastThemePlayedTime before the next event may start. -1 means nothing has
        /// started since construction or Stop.
        /// </summary>
        private float nextInterval = -1f;

        public LayeredEvent(LayeredEventDefinition definition, StaticString name)
        {
            if (definition == null)
            {
                throw new ArgumentNullException("definition");
            }

            this.Name = name;
            this.definition = definition;

            Diagnostics.Assert(this.eventLayerByNames != null);
            if (definition.EventLayers != null)
            {
                this.eventLayers = new EventLayer[definition.EventLayers.Length];
                for (int index = 0; index < definition.EventLayers.Length; index++)
                {
                    var eventLayer = new EventLayer(definition.EventLayers[index]);
                    Diagnostics.Assert(!StaticString.IsNullOrEmpty(eventLayer.Name));
                    // Dictionary.Add throws if two layers share a name.
                    this.eventLayerByNames.Add(eventLayer.Name, eventLayer);
                    this.eventLayers[index] = eventLayer;
                }
            }
            else
            {
                this.eventLayers = new EventLayer[0];
            }
        }

        /// <summary>
        /// Asks for the parameter at index -1, which the error message below calls the primary one,
        /// and keys it off. It needs a current event, because fmodEventCurrentTheme is used
        /// directly.
        /// </summary>
        public void KeyOff()
        {
            FMOD.EventParameter parameter = new FMOD.EventParameter();
            var result = this.fmodEventCurrentTheme.getParameterByIndex(-1, ref parameter);
            if (result == FMOD.RESULT.OK && parameter != null)
            {
                result = parameter.keyOff();
                if (result != FMOD.RESULT.OK)
                {
                    Diagnostics.LogError("Failed to key off the parameter.");
                }
            }
            else
            {
                Diagnostics.LogError("Can't retrive the primary parameter.");
            }
        }

        /// <summary>
        /// An unknown layer name reads as 0, and a null or empty name throws.
        /// </summary>
        public float GetLayerValue(StaticString layerName)
        {
            if (StaticString.IsNullOrEmpty(layerName))
            {
                throw new NullReferenceException("layerName");
            }

            Diagnostics.Assert(this.eventLayerByNames != null);
            if (!this.eventLayerByNames.ContainsKey(layerName))
            {
                return 0f;
            }

            Diagnostics.Assert(this.eventLayerByNames[layerName] != null);
            return this.eventLayerByNames[layerName].GetValue();
        }

        /// <summary>
        /// Unknown layer names are ignored.
        /// </summary>
        public void SetLayerValue(StaticString layerName, float value)
        {
            if (StaticString.IsNullOrEmpty(layerName))
            {
                throw new NullReferenceException("layerName");
            }

            Diagnostics.Assert(this.eventLayerByNames != null);
            if (!this.eventLayerByNames.ContainsKey(layerName))
            {
                return;
            }

            Diagnostics.Assert(this.eventLayerByNames[layerName] != null);
            this.eventLayerByNames[layerName].SetValue(value);
        }

        /// <summary>
        /// Resetting nextInterval to -1 lets the next Update refill an empty list and start a new
        /// event straight away.
        /// </summary>
        public void Stop(bool immediate = true)
        {
            if (this.fmodEventCurrentTheme == null)
            {
                return;
            }

            this.fmodEventCurrentTheme.stop(immediate);
            this.fmodEventCurrentTheme = null;
            this.lastThemePlayedTime = 0f;
            this.nextInterval = -1;
        }

        /// <summary>
        /// Returns true while an event is playing or waiting out its interval. Returns false when
        /// the definition has no events, nothing is left to play, or loading fails.
        /// </summary>
        public bool Update(IAudioEventService audioEventService, float currentTime, float deltaTime)
        {
            if (this.fmodEventCurrentTheme != null)
            {
                FMOD.EVENT_STATE eventState = FMOD.EVENT_STATE.ERROR;
                var result = this.fmodEventCurrentTheme.getState(ref eventState);
                // dead is set true only when getState succeeds. Any other result reaches the block
                // below, which drops the instance.
                var dead = false;
                if (result == FMOD.RESULT.OK)
                {
                    dead = true;
                }
                else if (result == FMOD.RESULT.ERR_INVALID_HANDLE)
                {
                    dead = false;
                }
                else
                {
                    Diagnostics.LogWarning("Fmod error reported: " + result + " - " + FMOD.Error.String(result) + ".");
                }

                if (!dead)
                {
                    Diagnostics.LogError("Layered event instance {0} is not active. fmod event name: {1}.", this.definition.Name, this.fmodEventCurrentThemeName);
                    this.fmodEventCurrentTheme = null;
                }
            }

            Diagnostics.Assert(this.eventLayers != null);
            // Layers are updated before a new event may be picked, so on a frame where the
            // instance was dropped they receive null and skip.
            for (int index = 0; index < this.eventLayers.Length; index++)
            {
                Diagnostics.Assert(this.eventLayers[index] != null);
                this.eventLayers[index].Update(deltaTime, this.fmodEventCurrentTheme);
            }

            Diagnostics.Assert(this.definition != null);
            if (this.definition.Events == null || this.definition.Events.Length == 0)
            {
                return false;
            }

            Diagnostics.Assert(this.remainingThemes != null);
            if (this.remainingThemes.Count == 0)
            {
                // Refills on the first pass, while nextInterval is still negative, or every time
                // with IsRepeat. Otherwise an empty list stays empty, and Update returns false
                // once the interval ends.
                if (this.nextInterval < 0 || this.definition.IsRepeat)
                {
                    this.remainingThemes.AddRange(this.definition.Events);
                }
            }

            // Waits until more than nextInterval seconds have passed since the last start.
            // Starting at -1, the first call passes whenever currentTime is not negative.
            if ((currentTime - this.lastThemePlayedTime) <= nextInterval)
            {
                return true;
            }

            if (this.remainingThemes.Count == 0)
            {
                return false;
            }

            if (this.fmodEventCurrentTheme != null)
            {
                audioEventService.StopEvent(this.fmodEventCurrentTheme, false, false);
            }

            // The int overload of Random.Range excludes its upper bound, so the result is always a
            // valid index into the list.
            var randomIndex = UnityEngine.Random.Range(0, this.remainingThemes.Count);
            var musicName = this.remainingThemes[randomIndex];
            this.fmodEventCurrentThemeName = musicName;
            this.fmodEventCurrentTheme = audioEventService.Get2DEvent(musicName, FMOD.EVENT_MODE.NONBLOCKING);
            // On failure the name stays in remainingThemes and lastThemePlayedTime is unchanged,
            // so a later call picks again.
            if (this.fmodEventCurrentTheme == null)
            {
                Diagnostics.Assert(this.definition != null);
                Diagnostics.LogError("Can't load music event <{0}> from layered music {1}.", musicName, this.definition.Name);
                return false;
            }

            if (this.eventLayers != null)
            {
                for (int index = 0; index < this.eventLayers.Length; index++)
                {
                    Diagnostics.Assert(this.eventLayers[index] != null);
                    // Layers start from the new event's own parameter values before it plays.
                    this.eventLayers[index].InitParameterValue(this.fmodEventCurrentTheme);
                }
            }

            audioEventService.PlayEvent(this.fmodEventCurrentTheme);
            Diagnostics.Assert(this.definition != null);


            FMOD.EVENT_INFO eventInfo = new FMOD.EVENT_INFO();
            System.IntPtr nameptr = System.IntPtr.Zero;
            int nameLength = 0;
            FMOD.RESULT fResult = this.fmodEventCurrentTheme.getInfo(ref nameLength, ref nameptr, ref eventInfo);
            // Example: a 30000 ms event with an interval range of 2 to 5 gives nextInterval 30
            // plus a random 2 to 5, such as 33.4 seconds. A length of -1 makes the interval
            // infinite, so only Stop moves on. If getInfo fails, nextInterval keeps its previous
            // value.
            if (fResult == FMOD.RESULT.OK || fResult == FMOD.RESULT.ERR_EVENT_FAILED)
            {
                // retrieve sample length only if event is valid
                if(eventInfo.lengthms == -1)
                    nextInterval = float.PositiveInfinity;
                else
                    nextInterval = (((float)eventInfo.lengthms) / 1000.0f) + UnityEngine.Random.Range(this.definition.MinimumEventIntervalDuration, this.definition.MaximumEventIntervalDuration);
            }
            else
            {
                Diagnostics.LogWarning("Failed to get fmod event infos.");
            }

            this.lastThemePlayedTime = currentTime;

           
            Diagnostics.Assert(this.remainingThemes != null);
            this.remainingThemes.RemoveAt(randomIndex); // not optimized, but we don't have much theme to play
            return true;
        }

        public override string ToString()
        {
            return string.Format("{0} (playing: {1})", this.Name, this.fmodEventCurrentThemeName);
        }
    }
}
