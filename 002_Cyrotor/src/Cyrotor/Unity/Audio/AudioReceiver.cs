/*
 * Feeds the position, velocity and orientation of its transform to the audio service as a 3D
 * listener, and softens sudden jumps. Start waits for an IAudioService, registers this object to
 * get an Id and reads the starting volume of each named FMOD category. Update does its work only
 * once Id is non-negative. Each frame the speed is measured from the last reported position and
 * limited by ComputePosition. When it exceeds MaximumVelocityMagnitude it counts as a teleport: an
 * optional event plays and FadeDuringTeleport dips the category volumes before listener updates
 * resume. lastPosition, lastVelocityMagnitude and audioListenerState carry state from one frame to
 * the next.
 */
namespace Cyrotor.Unity.Audio
{
    using Cyrotor.Unity.Framework;
    using System.Collections;
    using UnityEngine;

    [Diagnostics.Tag("Audio")]
    public class AudioReceiver : Cyrotor.Unity.Framework.Behaviour
    {
        public bool AutoFade = true;

        public string[] CategoryNames;

        /// <summary>
        /// Seconds for a category volume to sweep its whole span, between its starting volume and
        /// MinimumFadeVolume, in either direction.
        /// </summary>
        public float FadeDuration = 0.2f;

        public bool FixedMaxAcceleration = true;

        /// <summary>
        /// Largest change in speed allowed from one frame to the next. ComputePosition compares
        /// plain magnitudes without Time.deltaTime, so this limit is per frame, not per second.
        /// </summary>
        public float MaximumAccelerationMagnitude = 16f;

        /// <summary>
        /// Speed above which a frame's movement counts as a teleport.
        /// </summary>
        public float MaximumVelocityMagnitude = 100f;

        /// <summary>
        /// Floor of the fade. Categories whose starting volume is below it are left out of fading.
        /// </summary>
        public float MinimumFadeVolume = 0.3f;

        public string TeleportEventName;

        protected IAudioService audioService;

        protected FMOD.EventCategory[] categories;

        /// <summary>
        /// Current faded volume of each category, indexed like CategoryNames and categories.
        /// maximumCategoriesVolume holds the volume read at Start, which the fade climbs back to.
        /// </summary>
        protected float[] categoriesVolume;

        protected float[] maximumCategoriesVolume;

        private AudioListenerState audioListenerState;

        /// <summary>
        /// Handle returned by RegisterListener. It is -1 from Start until registration succeeds.
        /// </summary>
        public int Id { get; protected set; }

        protected bool IsReady
        {
            get
            {
                return Id >= 0;
            }
        }

        private Vector3 lastPosition;

        private float lastVelocityMagnitude;

        protected Transform ParentTransform { get; private set; }

        protected override IEnumerator Start()
        {
            base.Start();
            // Id is set to -1 before the first yield, so IsReady stays false until registration
            // below.
            this.Id = -1;
            this.ParentTransform = transform;

            this.lastPosition = this.ParentTransform.position;
            this.lastVelocityMagnitude = 0f;
            this.audioService = Services.GetService<IAudioService>();
            // Polls every 0.1 seconds until the service exists.
            while (this.audioService == null)
            {
                yield return new WaitForSeconds(0.1f);
                this.audioService = Services.GetService<IAudioService>();
            }

            this.Id = this.audioService.RegisterListener(this);
            // On failure Id stays negative, so Update keeps returning early and the category
            // arrays are never built.
            if (0 > this.Id)
            {
                Diagnostics.LogError("Failed to register the audio listener.");
                yield break;
            }

            if (this.CategoryNames != null)
            {
                this.categories = new FMOD.EventCategory[this.CategoryNames.Length];
                this.categoriesVolume = new float[this.CategoryNames.Length];
                this.maximumCategoriesVolume = new float[this.CategoryNames.Length];
                var i = 0;
                while (i < this.CategoryNames.Length)
                {
                    this.categories[i] = this.audioService.GetCategoryByFmodName(this.CategoryNames[i]);
                    if (this.categories[i] != null)
                    {
                        this.categories[i].getVolume(ref this.categoriesVolume[i]);
                        this.maximumCategoriesVolume[i] = this.categoriesVolume[i];
                        // A category starting below MinimumFadeVolume is dropped, because its fade
                        // span (maximum minus MinimumFadeVolume) would be negative. For example, a
                        // start volume of 0.2 against the default 0.3 gives -0.1.
                        if (this.maximumCategoriesVolume[i] < this.MinimumFadeVolume)
                        {
                            this.categories[i] = null;
                        }
                    }
                    else
                    {
                        Diagnostics.LogWarning("Category <" + this.CategoryNames[i] + "> not found.");
                    }

                    i++;
                }
            }

            this.audioListenerState = AudioListenerState.Default;
        }

        protected virtual void Update()
        {
            if (!this.IsReady)
            {
                return;
            }

            var parentPosition = this.ParentTransform.position;
            // Speed is derived from frame movement. A zero deltaTime gives zero velocity rather
            // than a division by zero.
            var velocity = (Time.deltaTime > 0f) ? ((parentPosition - this.lastPosition) / Time.deltaTime) : Vector3.zero;
            var velocityMagnitude = velocity.magnitude;
            // The teleport event plays on every frame the raw speed is over the limit. This is
            // checked before ComputePosition may shrink that speed.
            if (this.TeleportEventName != string.Empty && velocityMagnitude > this.MaximumVelocityMagnitude)
            {
                this.audioService.Play2DEvent(this.TeleportEventName);
            }

            // May replace the position, velocity and speed with limited values. The limited speed
            // is what the fade and the zeroing below see.
            this.ComputePosition(ref parentPosition, ref velocity, ref velocityMagnitude);
            if (this.AutoFade)
            {
                this.FadeDuringTeleport(velocityMagnitude);
            }

            // A jump is passed to the listener with zero velocity rather than its measured one.
            if (velocityMagnitude > this.MaximumVelocityMagnitude)
            {
                velocity = Vector3.zero;
            }

            // While audioListenerState is FadeOut, neither the listener attributes nor
            // lastPosition are updated. They resume once the fade reaches its floor and the state
            // changes.
            if (this.audioListenerState != AudioListenerState.FadeOut)
            {
                this.audioService.Set3DListenerAttributes(this.Id, parentPosition, velocity, this.ParentTransform.forward, this.ParentTransform.up);
                this.lastPosition = parentPosition;
            }
        }

        /// <summary>
        /// Limits how much the speed may change in one frame and moves the position back along the
        /// same direction to match. Example: lastVelocityMagnitude 10, MaximumAccelerationMagnitude
        /// 16, measured speed 50. Since 50 exceeds 26, scale is 26/50 = 0.52, the position becomes
        /// lastPosition plus 0.52 of this frame's movement, and the speed becomes 26. With
        /// FixedMaxAcceleration off nothing changes and lastVelocityMagnitude is not updated.
        /// </summary>
        private void ComputePosition(ref Vector3 position, ref Vector3 velocity, ref float velocityMagnitude)
        {
            if (!this.FixedMaxAcceleration)
            {
                return;
            }

            if (velocityMagnitude > this.lastVelocityMagnitude + this.MaximumAccelerationMagnitude)
            {
                var scale = (this.lastVelocityMagnitude + this.MaximumAccelerationMagnitude) / (velocityMagnitude);
                position = this.lastPosition + velocity * scale * Time.deltaTime;
                // The new velocity stays a per-second value, scaled like the step.
                velocity = velocity * scale;
                velocityMagnitude = velocity.magnitude;
            }
            else if (velocityMagnitude < this.lastVelocityMagnitude - this.MaximumAccelerationMagnitude)
            {
                // Slowing is limited the same way. Last speed 20 and measured speed 2 (below 4)
                // give scale 4/2 = 2, so the speed becomes 4. A measured speed of zero gives scale
                // 0, which leaves the position at lastPosition.
                var scale = velocityMagnitude > 0f ? (this.lastVelocityMagnitude - this.MaximumAccelerationMagnitude) / (velocityMagnitude) : 0f;
                scale = scale > 0f ? scale : 0f;
                position = this.lastPosition + velocity * scale * Time.deltaTime;
                velocity = velocity * scale;
                velocityMagnitude = velocity.magnitude;
            }

            // The limited speed becomes the base for next frame's limit.
            this.lastVelocityMagnitude = velocityMagnitude;
        }

        /// <summary>
        /// Moves each category's volume linearly, each frame by Time.deltaTime / FadeDuration of
        /// its span from maximum down to MinimumFadeVolume. With maximum 1, floor 0.3, FadeDuration
        /// 0.2 and a 0.02 s frame, the step is 0.1 × 0.7 = 0.07, so fading out takes ten frames. It
        /// reads categories, so Start's category setup must have run.
        /// </summary>
        private void FadeDuringTeleport(float velocityMagnitude)
        {
            if (velocityMagnitude > this.MaximumVelocityMagnitude)
            {
                this.audioListenerState = AudioListenerState.FadeOut;
            }

            // audioListenerState is one value for all categories, so a clamp in one category
            // changes the direction for the categories after it in the same loop.
            for (int categoryIndex = 0; categoryIndex < this.categories.Length; categoryIndex++)
            {
                if (this.categories[categoryIndex] == null)
                {
                    continue;
                }

                switch (this.audioListenerState)
                {
                    case AudioListenerState.FadeOut:
                        this.categoriesVolume[categoryIndex] -= ((Time.deltaTime / this.FadeDuration) * (this.maximumCategoriesVolume[categoryIndex] - this.MinimumFadeVolume));
                        break;

                    case AudioListenerState.FadeIn:
                        this.categoriesVolume[categoryIndex] += ((Time.deltaTime / this.FadeDuration) * (this.maximumCategoriesVolume[categoryIndex] - this.MinimumFadeVolume));
                        break;

                    case AudioListenerState.Default:
                        break;

                    default:
                        break;
                }

                // Reaching the floor turns the fade around to FadeIn, and passing the maximum ends
                // it with Default.
                if (this.MinimumFadeVolume >= this.categoriesVolume[categoryIndex])
                {
                    this.categoriesVolume[categoryIndex] = this.MinimumFadeVolume;
                    this.audioListenerState = AudioListenerState.FadeIn;
                }
                else if (this.categoriesVolume[categoryIndex] > this.maximumCategoriesVolume[categoryIndex])
                {
                    this.categoriesVolume[categoryIndex] = this.maximumCategoriesVolume[categoryIndex];
                    this.audioListenerState = AudioListenerState.Default;
                }

                if (this.categoriesVolume[categoryIndex] < this.maximumCategoriesVolume[categoryIndex])
                {
                    this.categories[categoryIndex].setVolume(this.categoriesVolume[categoryIndex]);
                }
            }
        }
    }
}
