/*
 * Plays FMOD events positioned at the GameObject's transform and keeps them following it. The
 * emitter does nothing until the Start coroutine obtains an IAudioEventService, polling every 0.1
 * seconds; then IsReady becomes true and the inspector-configured start events play. One-shot
 * events are kept in a list, which Update refreshes and prunes once they report error or starving.
 * Persistent events are kept in a dictionary keyed by name, and Update restarts them whenever they
 * stop, so they keep sounding until stopped or paused. Each frame Update derives position,
 * velocity and orientation from the transform and pushes them to every playing event.
 */
namespace Cyrotor.Unity.Audio
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Cyrotor;
    using Cyrotor.Extensions;
    using Cyrotor.Unity.Framework;
    using FMOD;
    using UnityEngine;
    using Event = FMOD.Event;

    [Diagnostics.Tag("Audio")]
    public class AudioEmitter : Cyrotor.Unity.Framework.Behaviour
    {
        /// <summary>
        /// Both LoadEvent and the restart path in UpdatePersistantEvents request events with this
        /// mode.
        /// </summary>
        private const EVENT_MODE EventMode = EVENT_MODE.NONBLOCKING;
        /// <summary>
        /// Names set in the inspector; PlayAutomaticEvents starts each as a persistent event when
        /// playPersistantEventAtStart is set, and StopAutomaticEvents stops each one again.
        /// </summary>
        public string[] PersistentEventsPlayedAtStart;
        /// <summary>
        /// Scratch list reused every frame by UpdatePersistantEvents to hold restarted entries
        /// until enumeration ends, since the dictionary cannot be written while its keys are being
        /// enumerated.
        /// </summary>
        private readonly List<PersistantEvent> persistantEventChanges;
        /// <summary>
        /// Holds at most one entry per name: PlayPersistantEvent returns the existing event for a
        /// name already Playing, PausePersistentEvent keeps the key with a null event, and
        /// StopPersistentEvent removes it.
        /// </summary>
        private readonly Dictionary<StaticString, PersistantEvent> persistentEvents;
        public string[] NormalEventsPlayedAtStart;
        protected IAudioEventService eventService;
        protected bool playPersistantEventAtStart;
        /// <summary>
        /// One-shot events started by PlayEvent; SetEventParameter and StopEvent act only on events
        /// in this list, and UpdateNormalEvents drops entries that report error or starving.
        /// </summary>
        private readonly List<Event> fmodEvents;
        private Vector3 lastPosition;
        private Transform parentTransform;

        /// <summary>
        /// Orientation and Velocity start at zero, and Position keeps its default until Start and
        /// Update set them from the transform.
        /// </summary>
        protected AudioEmitter()
        {
            this.playPersistantEventAtStart = true;
            this.fmodEvents = new List<Event>();
            this.persistantEventChanges = new List<PersistantEvent>();
            this.persistentEvents = new Dictionary<StaticString, PersistantEvent>();
            this.Orientation = Vector3.zero;
            this.Velocity = Vector3.zero;
        }

        /// <summary>
        /// Pausing stops the FMOD event but keeps the name in persistentEvents with a null event
        /// and the Pause state. UpdatePersistantEvents therefore skips it instead of restarting it,
        /// and a later PlayPersistantEvent reloads it. An unknown name is ignored.
        /// </summary>
        public void PausePersistentEvent(StaticString eventName, bool immediate = true)
        {
            if (StaticString.IsNullOrEmpty(eventName))
            {
                return;
            }
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't pause persistant event '" + eventName + "' because the audio emitter is not ready yet.", new object[0]);
            }
            else
            {
                Diagnostics.Assert(this.persistentEvents != null);
                if (!this.persistentEvents.ContainsKey(eventName))
                {
                    return;
                }
                if (this.persistentEvents[eventName].FmodEvent != null)
                {
                    this.eventService.StopEvent(this.persistentEvents[eventName].FmodEvent, immediate, true);
                }
                // The struct is rebuilt and stored back because changing a copy read from the
                // dictionary would not change the stored entry.
                this.persistentEvents[eventName] = new PersistantEvent(this.persistentEvents[eventName].Name, null, PersistantEvent.PersistantEventState.Pause);
            }
        }

        /// <summary>
        /// A name already Playing returns its running event without a restart. A paused or new name
        /// gets a freshly loaded event, recorded as Playing and then played. Returns null when not
        /// ready, when the name is empty or when LoadEvent fails.
        /// </summary>
        public Event PlayPersistantEvent(StaticString eventName, params object[] parameters)
        {
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Audio emitter can't play persistant event '" + eventName + "' because it is not ready yet.", new object[0]);
                return null;
            }
            if (StaticString.IsNullOrEmpty(eventName))
            {
                Diagnostics.LogWarning("Audio emitter received a null or empty event name.", new object[0]);
                return null;
            }
            if (this.persistentEvents.ContainsKey(eventName) && (this.persistentEvents[eventName].State == PersistantEvent.PersistantEventState.Playing))
            {
                return this.persistentEvents[eventName].FmodEvent;
            }
            Event persistentEvent = this.LoadEvent(eventName);
            if (persistentEvent == null)
            {
                return null;
            }
            // The entry is stored before parameters are applied because
            // SetPersistentEventParameter looks the event up by name in persistentEvents.
            if (this.persistentEvents.ContainsKey(eventName))
            {
                this.persistentEvents[eventName] = new PersistantEvent(eventName, persistentEvent, PersistantEvent.PersistantEventState.Playing);
            }
            else
            {
                this.persistentEvents.Add(eventName, new PersistantEvent(eventName, persistentEvent, PersistantEvent.PersistantEventState.Playing));
            }
            // Parameters come as name/value pairs, so the array must hold an even count: ("Speed",
            // 0.5f, "Depth", 1f) makes two calls. Each value must be a boxed float, since unboxing
            // an int or double with (float) throws InvalidCastException.
            if (parameters != null)
            {
                Diagnostics.Assert(
                    (parameters.Length % 2) == 0, 
                    "Invalid argument format: Play(eventName, mode, parmeterName1, parameterValue1, ...");
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    string parameterName = parameters[i] as string;
                    float parameterValue = (float)parameters[i + 1];
                    this.SetPersistentEventParameter(eventName, (StaticString)parameterName, parameterValue);
                }
            }
            this.eventService.PlayEvent(persistentEvent);
            return persistentEvent;
        }

        /// <summary>
        /// Finds the event by name and sets the named FMOD parameter on it. A paused entry has no
        /// event and is reported as not loaded, while empty names return silently.
        /// </summary>
        public void SetPersistentEventParameter(StaticString eventName, StaticString parameterName, float value)
        {
            if (StaticString.IsNullOrEmpty(eventName) || StaticString.IsNullOrEmpty(parameterName))
            {
                return;
            }
            if (!this.IsReady)
            {
                Diagnostics.LogWarning(
                    "Can't set parameter '" + parameterName + "' on persistant event '" + eventName + "' because the audio emitter is not ready yet.", 
                    new object[0]);
            }
            else
            {
                Diagnostics.Assert(this.persistentEvents != null);
                if (!this.persistentEvents.ContainsKey(eventName) || (this.persistentEvents[eventName].FmodEvent == null))
                {
                    Diagnostics.LogWarning(
                        "Can't set parameter '" + parameterName + "' on persistant event '" + eventName + "' because the event is not loaded.", 
                        new object[0]);
                    return;
                }
                EventParameter parameter = null;

                this.persistentEvents[eventName].FmodEvent.getParameter(
                    (string)parameterName, 
                    ref parameter);
                if (parameter != null)
                {
                    parameter.setValue(value);
                }
                else
                {
                    Diagnostics.LogWarning(
                        "Can't set parameter '" + parameterName + "' on persistant event '" + eventName + "' at '" + value + "'.", 
                        new object[0]);
                }
            }
        }

        /// <summary>
        /// Unlike pausing, stopping removes the name from persistentEvents, so Update no longer
        /// restarts it and parameters can no longer be set on it.
        /// </summary>
        public void StopPersistentEvent(StaticString eventName, bool immediate = true)
        {
            if (StaticString.IsNullOrEmpty(eventName))
            {
                return;
            }
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't stop persistant event '" + eventName + "' because the audio emitter is not ready yet.", new object[0]);
            }
            else
            {
                if (!this.persistentEvents.ContainsKey(eventName))
                {
                    return;
                }
                Event fmodEvent = this.persistentEvents[eventName].FmodEvent;
                if (fmodEvent != null)
                {
                    this.eventService.StopEvent(fmodEvent, immediate, false);
                }
                this.persistentEvents.Remove(eventName);
            }
        }

        /// <summary>
        /// Playing persistent events get the current 3D attributes. Any that have stopped, either
        /// with no active channels or with an invalidated handle, are fetched again from the
        /// service and played, which keeps them looping. Paused entries, and entries whose state
        /// query fails with another error, are left for the next frame.
        /// </summary>
        private void UpdatePersistantEvents()
        {
            VECTOR position = this.Position.ToFmodVector();
            VECTOR velocity = this.Velocity.ToFmodVector();
            VECTOR orientation = this.Orientation.ToFmodVector();
            this.persistantEventChanges.Clear();
            using (Dictionary<StaticString, PersistantEvent>.KeyCollection.Enumerator enumerator = this.persistentEvents.Keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    StaticString current = enumerator.Current;
                    // persistentEvent is a copy of the struct, so assigning its FmodEvent below
                    // does not reach the dictionary; the change is recorded in
                    // persistantEventChanges instead.
                    PersistantEvent persistentEvent = this.persistentEvents[current];
                    if (persistentEvent.State == PersistantEvent.PersistantEventState.Pause)
                    {
                        continue;
                    }
                    if (persistentEvent.FmodEvent == null)
                    {
                        Diagnostics.LogWarning("The persistent event '" + current + "' is null.", new object[0]);
                        continue;
                    }
                    EVENT_STATE event_state = EVENT_STATE.ERROR;
                    RESULT result = persistentEvent.FmodEvent.getState(ref event_state);
                    bool isPlaying = false;
                    if (result == RESULT.OK)
                    {
                        if ((event_state & EVENT_STATE.CHANNELSACTIVE) != 0)
                        {
                            isPlaying = true;
                        }
                        else
                        {
                            isPlaying = false;
                        }
                    }
                    else if (result == RESULT.ERR_INVALID_HANDLE)
                    {
                        isPlaying = false;
                    }
                    else
                    {
                        Diagnostics.LogWarning(string.Concat(new object[] { "Fmod error reported: ", result, " - ", Error.String(result), "." }), new object[0]);
                        continue;
                    }
                    if (isPlaying)
                    {
                        persistentEvent.FmodEvent.set3DAttributes(ref position, ref velocity, ref orientation);
                        continue;
                    }
                    // If the service returns null here, nothing is recorded and the dictionary
                    // keeps the old event, which the next frame checks again.
                    persistentEvent.FmodEvent = this.eventService.Get3DEvent(current, EventMode, position, velocity, orientation);
                    if (persistentEvent.FmodEvent != null)
                    {
                        this.persistantEventChanges.Add(new PersistantEvent {
                            Name = current,
                            FmodEvent = persistentEvent.FmodEvent,
                            State = persistentEvent.State
                        });
                        this.eventService.PlayEvent(persistentEvent.FmodEvent);
                    }
                }
            }
            // Applied only after enumeration has ended, because writing to the dictionary while
            // enumerating its keys would invalidate the enumerator.
            int index = 0;
            while (index < this.persistantEventChanges.Count)
            {
                this.persistentEvents[this.persistantEventChanges[index].Name] = this.persistantEventChanges[index];
                index++;
            }
        }

        ~AudioEmitter()
        {
            this.Dispose(false);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stays false until Start has obtained the audio event service; before then the public
        /// play, stop and parameter methods only log a warning.
        /// </summary>
        public bool IsReady { get; private set; }

        public Vector3 Orientation { get; private set; }

        public Vector3 Position { get; private set; }

        public Vector3 Velocity { get; private set; }

        /// <summary>
        /// Loads a one-shot event at the current position, tracks it in fmodEvents, applies any
        /// name/value pairs as PlayPersistantEvent does, and plays it. The returned event is what
        /// SetEventParameter and StopEvent expect, and null means not ready, an empty name or a
        /// failed load.
        /// </summary>
        public Event PlayEvent(StaticString eventName, params object[] parameters)
        {
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Audio source can't play event <{0}> because it is not ready yet.", new object[] { eventName });
                return null;
            }
            if (StaticString.IsNullOrEmpty(eventName))
            {
                Diagnostics.LogWarning("Audio source received a null or empty event name.", new object[0]);
                return null;
            }
            Event item = this.LoadEvent(eventName);
            if (item == null)
            {
                return null;
            }
            // The event must be added before parameters are set through SetEventParameter, which
            // only accepts events held in this list.
            this.fmodEvents.Add(item);
            if (parameters != null)
            {
                Diagnostics.Assert(
                    (parameters.Length % 2) == 0, 
                    "Invalid argument format : Play( EventName, Mode, ParmeterName1, ParameterValue1, ...");
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    Diagnostics.Assert(parameters[i] is string);
                    Diagnostics.Assert(parameters[i + 1] is float);
                    string parameterName = parameters[i] as string;
                    float parameterValue = (float)parameters[i + 1];
                    this.SetEventParameter(item, (StaticString)parameterName, parameterValue);
                }
            }
            Diagnostics.Assert((this.eventService != null) && (this.fmodEvents != null));
            this.eventService.PlayEvent(item);
            return item;
        }

        /// <summary>
        /// Only events returned by PlayEvent and still in fmodEvents are accepted, so an event
        /// already stopped or pruned by UpdateNormalEvents is rejected with a warning.
        /// </summary>
        public void SetEventParameter(Event fmodEvent, StaticString parameterName, float value)
        {
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't set parameter <" + parameterName + "> because audiosource is not ready yet.", new object[0]);
            }
            else
            {
                if ((fmodEvent == null) || !this.fmodEvents.Contains(fmodEvent))
                {
                    Diagnostics.LogWarning("Can't set parameter <" + parameterName + "> because event is not loaded.", new object[0]);
                    return;
                }
                EventParameter parameter = null;
                fmodEvent.getParameter((string)parameterName, ref parameter);
                if (parameter != null)
                {
                    Diagnostics.Log("Set parameter <" + parameterName + "> to " + value + ".", new object[0]);
                    parameter.setValue(value);
                }
                else
                {
                    Diagnostics.LogWarning("Can't set parameter <" + parameterName + "> to " + value + ".", new object[0]);
                }
            }
        }

        /// <summary>
        /// Stops the event through the service and stops tracking it, so Update no longer moves it
        /// and later parameter or stop calls on it are refused.
        /// </summary>
        public void StopEvent(Event fmodEvent, bool immediate = true)
        {
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't stop event because audiosource is not ready yet.", new object[0]);
            }
            else
            {
                if ((fmodEvent == null) || !this.fmodEvents.Contains(fmodEvent))
                {
                    Diagnostics.LogWarning("Can't stop event because it is not loaded.", new object[0]);
                    return;
                }
                this.eventService.StopEvent(fmodEvent, immediate, false);
                this.fmodEvents.Remove(fmodEvent);
            }
        }

        public override string ToString()
        {
            if ((base.gameObject == null) || string.IsNullOrEmpty(base.gameObject.name))
            {
                return base.GetType().ToString();
            }
            return base.gameObject.name;
        }

        /// <summary>
        /// Asks the service for a 3D event at the current Position, Velocity and Orientation. The
        /// event is accepted only if its state has READY and not ERROR; any other state yields null
        /// with a warning.
        /// </summary>
        protected Event LoadEvent(StaticString eventName)
        {
            if (eventName == StaticString.Empty)
            {
                return null;
            }
            if (!this.IsReady)
            {
                Diagnostics.LogWarning("Can't load event <" + eventName + "> because audiosource is not ready yet.", new object[0]);
                return null;
            }
            Event fmodEvent = this.eventService.Get3DEvent(eventName, EventMode, this.Position, this.Velocity, this.Orientation);
            if (fmodEvent == null)
            {
                return null;
            }
            EVENT_STATE out_state = EVENT_STATE.ERROR;
            fmodEvent.getState(ref out_state);
            if ((out_state & EVENT_STATE.ERROR) != 0)
            {
                Diagnostics.LogWarning("Fmod event <" + eventName + "> can't be loaded.", new object[0]);
                return null;
            }
            if ((out_state & EVENT_STATE.READY) != 0)
            {
                return fmodEvent;
            }
            Diagnostics.LogWarning("Fmod event <" + eventName + "> is not ready to play.", new object[0]);
            return null;
        }

        protected virtual void OnDisable()
        {
            this.StopAutomaticEvents();
        }

        /// <summary>
        /// Unity calls OnEnable before Start, so on the first enable IsReady is still false and
        /// nothing plays here; Start plays the start events itself, and later re-enables after
        /// OnDisable play them again.
        /// </summary>
        protected virtual void OnEnable()
        {
            this.PlayAutomaticEvents();
        }

        /// <summary>
        /// Does nothing until IsReady. Persistent names already Playing are not restarted, but
        /// every normal name starts a new one-shot event on each call.
        /// </summary>
        protected void PlayAutomaticEvents()
        {
            if (this.IsReady)
            {
                if (this.playPersistantEventAtStart && (this.PersistentEventsPlayedAtStart != null))
                {
                    for (int i = 0; i < this.PersistentEventsPlayedAtStart.Length; i++)
                    {
                        string persistentEventName = this.PersistentEventsPlayedAtStart[i];
                        this.PlayPersistantEvent((StaticString)persistentEventName, new object[0]);
                    }
                }
                if (this.NormalEventsPlayedAtStart != null)
                {
                    for (int j = 0; j < this.NormalEventsPlayedAtStart.Length; j++)
                    {
                        string normalEventName = this.NormalEventsPlayedAtStart[j];
                        this.PlayEvent((StaticString)normalEventName, new object[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Waits for the base Start coroutine, caches the transform and initial position, then
        /// polls for IAudioEventService every 0.1 seconds. IsReady is set only after that, so
        /// lastPosition is valid before Update computes the first velocity.
        /// </summary>
        protected override IEnumerator Start()
        {
            yield return base.StartCoroutine(base.Start());
            this.parentTransform = base.transform;
            this.Position = this.lastPosition = this.parentTransform.position;
            this.eventService = Cyrotor.Unity.Framework.Services.GetService<IAudioEventService>();
            while (this.eventService == null)
            {
                yield return new WaitForSeconds(0.1f);
                this.eventService = Cyrotor.Unity.Framework.Services.GetService<IAudioEventService>();
            }
            this.IsReady = true;
            this.PlayAutomaticEvents();
        }

        /// <summary>
        /// Stops only the persistent start events, and not immediately. Events from
        /// NormalEventsPlayedAtStart and events started by other calls stay tracked.
        /// </summary>
        protected void StopAutomaticEvents()
        {
            if (this.IsReady)
            {
                if (this.PersistentEventsPlayedAtStart != null)
                {
                    for (int i = 0; i < this.PersistentEventsPlayedAtStart.Length; i++)
                    {
                        string persistentEventName = this.PersistentEventsPlayedAtStart[i];
                        this.StopPersistentEvent((StaticString)persistentEventName, false);
                    }
                }
            }
        }

        /// <summary>
        /// One-shot events are updated before persistent ones, and lastPosition is stored last so
        /// the next frame measures from this frame's position.
        /// </summary>
        protected virtual void Update()
        {
            if (this.IsReady)
            {
                Diagnostics.Assert(this.parentTransform != null);
                this.Position = this.parentTransform.position;
                // Velocity is distance moved over frame time: going from (0,0,0) to (0.5,0,0) in
                // 0.02 seconds gives (25,0,0). A zero deltaTime yields zero velocity instead of
                // dividing by zero.
                this.Velocity = (Time.deltaTime > 0f) ? ((this.Position - this.lastPosition) / Time.deltaTime) : Vector3.zero;
                this.Orientation = this.parentTransform.forward;
                this.UpdateNormalEvents();
                this.UpdatePersistantEvents();
                this.lastPosition = this.parentTransform.position;
            }
        }

        /// <summary>
        /// Called from the finalizer; the disposing flag is not read, and the only work is stopping
        /// the persistent start events.
        /// </summary>
        private void Dispose(bool disposing)
        {
            this.StopAutomaticEvents();
        }

        /// <summary>
        /// Walks fmodEvents backwards so that removing the current entry does not shift any entry
        /// still to be visited. Events with active channels get the current 3D attributes, events
        /// reporting ERROR or STARVING are dropped, and an event with none of these flags is kept
        /// unchanged.
        /// </summary>
        private void UpdateNormalEvents()
        {
            VECTOR position = this.Position.ToFmodVector();
            VECTOR velocity = this.Velocity.ToFmodVector();
            VECTOR orientation = this.Orientation.ToFmodVector();
            for (int i = this.fmodEvents.Count - 1; i >= 0; i--)
            {
                Event fmodEvent = this.fmodEvents[i];
                if (fmodEvent != null)
                {
                    EVENT_STATE event_state = EVENT_STATE.ERROR;
                    fmodEvent.getState(ref event_state);
                    if ((event_state & EVENT_STATE.CHANNELSACTIVE) != 0)
                    {
                        // With a zero Orientation the two-argument overload is used, so no
                        // orientation is sent.
                        if (this.Orientation == Vector3.zero)
                        {
                            fmodEvent.set3DAttributes(ref position, ref velocity);
                        }
                        else
                        {
                            fmodEvent.set3DAttributes(ref position, ref velocity, ref orientation);
                        }
                    }
                    else if ((event_state & EVENT_STATE.ERROR) != 0)
                    {
                        this.fmodEvents.Remove(fmodEvent);
                    }
                    else if ((event_state & EVENT_STATE.STARVING) != 0)
                    {
                        Diagnostics.LogWarning("Event is starving, maybe there is too much events played.", new object[0]);
                        this.fmodEvents.Remove(fmodEvent);
                    }
                }
            }
        }

        /// <summary>
        /// A value type: reading it from persistentEvents gives a copy, so every change must be
        /// written back under its name, as PausePersistentEvent and UpdatePersistantEvents do.
        /// </summary>
        public struct PersistantEvent
        {
            public Event FmodEvent;
            public StaticString Name;
            public PersistantEventState State;
            /// <summary>
            /// Pause marks entries kept in persistentEvents with no event, which
            /// UpdatePersistantEvents skips rather than restarts.
            /// </summary>
            public enum PersistantEventState
            {
                Playing,
                Pause
            }

            public PersistantEvent(StaticString name, Event fmodEvent, PersistantEventState state)
            {
                this.Name = name;
                this.FmodEvent = fmodEvent;
                this.State = state;
            }
        }
    }
}
