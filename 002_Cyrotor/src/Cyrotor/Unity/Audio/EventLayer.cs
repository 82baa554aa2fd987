/*
 * Holds one FMOD event parameter named by an EventLayerDefinition and eases it toward a requested
 * value. SetValue only stores a clamped target. Update, called each frame with the event currently
 * playing, steps the value toward that target and writes it to the event's parameter.
 * InitParameterValue copies the parameter's current value from a newly started event, so easing
 * starts from there.
 */
namespace Cyrotor.Unity.Audio
{
    using FMOD;
    using System;
    using UnityEngine;

    [Diagnostics.Tag("Audio")]
    public class EventLayer
    {
        public StaticString Name
        {
            get
            {
                Diagnostics.Assert(this.definition != null);
                return this.definition.Name;
            }
        }

        private readonly EventLayerDefinition definition;

        /// <summary>
        /// Span between the definition's minimum and maximum, read once. A full sweep across it
        /// takes FadeDuration seconds.
        /// </summary>
        private readonly float range;

        private float parameterValue;

        private float targetParameterValue;

        public EventLayer(EventLayerDefinition eventLayerDescriptor)
        {
            if (eventLayerDescriptor == null)
            {
                throw new ArgumentNullException("eventLayerDescriptor");
            }

            this.definition = eventLayerDescriptor;
            this.parameterValue = 0f;
            this.targetParameterValue = 0f;
            Diagnostics.Assert(this.definition.MininumValue <= this.definition.MaximumValue);
            this.range = eventLayerDescriptor.Range;
        }

        public float GetValue()
        {
            return this.parameterValue;
        }

        /// <summary>
        /// If the event has no parameter of that name, the previous value is kept.
        /// </summary>
        public void InitParameterValue(FMOD.Event fmodEvent)
        {
            Diagnostics.Assert(fmodEvent != null);
            Diagnostics.Assert(this.definition != null);
            EventParameter parameter = null;
            fmodEvent.getParameter(this.definition.ParameterName, ref parameter);
            if (parameter != null)
            {
                parameter.getValue(ref this.parameterValue);
            }
        }

        /// <summary>
        /// Only records the target. Nothing reaches FMOD until Update runs with an event.
        /// </summary>
        public void SetValue(float value)
        {
            Diagnostics.Assert(this.definition != null);
            this.targetParameterValue = Mathf.Clamp(value, this.definition.MininumValue, this.definition.MaximumValue);
        }

        public void Update(float deltaTime, FMOD.Event fmodEvent)
        {
            // With no event the value freezes, and the target is kept for a later event.
            if (fmodEvent == null)
            {
                return;
            }

            // Once the target is reached, Update no longer looks up the parameter.
            if (Math.Abs(this.parameterValue - this.targetParameterValue) < float.Epsilon)
            {
                return;
            }

            Diagnostics.Assert(this.definition != null);
            // A non-positive FadeDuration jumps straight to the target, which also avoids dividing
            // by zero.
            if (this.definition.FadeDuration <= 0f)
            {
                this.parameterValue = this.targetParameterValue;
            }
            else
            {
                // Example: range 10, FadeDuration 2 and deltaTime 0.5 give a step of 2.5. From 0
                // toward a target of 4, the value goes to 2.5, then to 5, which is clamped to 4.
                var delta = (deltaTime / this.definition.FadeDuration) * this.range;
                if (this.targetParameterValue > this.parameterValue)
                {
                    this.parameterValue += delta;
                    if (this.parameterValue > this.targetParameterValue)
                    {
                        this.parameterValue = this.targetParameterValue;
                    }
                }
                else if (this.targetParameterValue < this.parameterValue)
                {
                    this.parameterValue -= delta;
                    if (this.parameterValue < this.targetParameterValue)
                    {
                        this.parameterValue = this.targetParameterValue;
                    }
                }
            }

            // The parameter is looked up again on each call, on the event passed in at that call.
            EventParameter parameter = null;
            fmodEvent.getParameter(this.definition.ParameterName, ref parameter);
            if (parameter != null)
            {
                parameter.setValue(this.parameterValue);
            }
            else
            {
                EVENT_INFO eventInfo = new EVENT_INFO();
                IntPtr nameptr = IntPtr.Zero;
                int nameLength = 0;
                // getInfo is used only to fetch the event name pointer for the warning.
                FMOD.RESULT fResult = fmodEvent.getInfo(ref nameLength, ref nameptr, ref eventInfo);
                if (fResult == FMOD.RESULT.OK || fResult == FMOD.RESULT.ERR_EVENT_FAILED)
                {
                    Diagnostics.LogWarning("Can't find event layer parameter {0} on layer {1} from event {2}", this.definition.ParameterName, this.Name, nameptr);
                }
                else
                {
                    Diagnostics.LogWarning("Can't find event layer parameter {0} on layer {1}", this.definition.ParameterName, this.Name);
                }
            }
        }
    }
}
