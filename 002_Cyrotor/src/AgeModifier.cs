/*
 * A timed animation base. Its clock runs from -StartDelay up to Duration, or in reverse from
 * Duration + ReverseStartDelay down to 0. Subclasses turn the clock into property values by
 * overriding SpecificUpdate and calling EvaluateValue. UpdateModifier must be called from outside
 * each frame; it advances only at play time, once started and until completed. The sibling
 * AgeTransform, AgeControl and AgePrimitive are cached in Awake for play time and looked up fresh
 * in the editor.
 */
using UnityEngine;

public class AgeModifier : MonoBehaviour
{
    public float Duration = 1.0f;
    public bool TimeScaleDependant = true;
    public bool Repeating = false;
    public float StartDelay = 0.0f;
    public float ReverseStartDelay = 0.0f;
    public bool AutoTrigger = false;
    public AgeInterpolationMode AnimationMode = AgeInterpolationMode.LINEAR;
    public AnimationCurve AnimationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    /// <summary>
    /// started is set by the Start methods or by AutoTrigger; completed stops further updates until
    /// the next reset.
    /// </summary>
    protected bool started;
    protected bool completed;
    protected bool initialized;

    private AgeTransform privateTransform;
    private AgeControl privateControl;
    private AgePrimitive privatePrimitive;
    private float currentTime = 0.0f;
    private bool reverse = false;

    public AgeTransform AgeTransform
    {
        get
        {
            if (Application.isPlaying)
                return privateTransform;
            else
                return GetComponent<AgeTransform>();
        }
        private set { }
    }

    public AgeControl AgeControl
    {
        get
        {
            if (Application.isPlaying)
                return privateControl;
            else
                return GetComponent<AgeControl>();
        }
        private set { }
    }

    public AgePrimitive AgePrimitive
    {
        get
        {
            if (Application.isPlaying)
                return privatePrimitive;
            else
                return GetComponent<AgePrimitive>();
        }
        private set { }
    }

    public float CurrentTime { get { return (currentTime); } set { } }

    /// <summary>
    /// The reset happens only once, but each call runs UpdateModifier, so calling Init on a running
    /// modifier advances it by one frame.
    /// </summary>
    public virtual void Init()
    {
        if (!initialized)
        {
            initialized = true;
            Reset();
        }
        UpdateModifier();
    }

    /// <summary>
    /// A negative time is the start delay: with StartDelay 0.5 the clock starts at -0.5 and
    /// EvaluateValue holds at min for half a second. AutoTrigger starts the run without
    /// StartAnimation.
    /// </summary>
    public void Reset()
    {
        currentTime = -StartDelay;
        completed = false;
        started = false;
        reverse = false;
        if (AutoTrigger) started = true;
    }

    public void ResetToEnd()
    {
        currentTime = Duration + ReverseStartDelay;
        completed = false;
        started = false;
        reverse = true;
        if (AutoTrigger) started = true;
    }

    /// <summary>
    /// On the first call Init runs its own Reset and update; the Reset that follows restarts the
    /// clock anyway.
    /// </summary>
    public virtual void StartAnimation()
    {
        if (!initialized) Init();
        Reset();
        started = true;
    }

    public virtual void StartAnimationReverse()
    {
        if (!initialized) Init();
        ResetToEnd();
        reverse = true;
        started = true;
    }

    /// <summary>
    /// Compares the raw clock, so during a reverse run this is true from the start until time falls
    /// below half of Duration.
    /// </summary>
    public bool IsHalfComplete()
    {
        return (currentTime >= 0.5f * Duration);
    }

    public bool IsComplete()
    {
        return (completed);
    }

    public bool IsStarted()
    {
        return (started);
    }

    public bool IsReverse()
    {
        return (reverse);
    }

    public void UpdateModifier()
    {
        if (Application.isPlaying && started && !completed)
        {
            UpdateTiming();
            SpecificUpdate();
        }
    }

    protected virtual void SpecificUpdate()
    {

    }

    /// <summary>
    /// When the modifier does not follow the time scale, the step is real time since
    /// AgeManager.LastRealtimeSinceStartup, which is not affected by Time.timeScale.
    /// </summary>
    protected void UpdateTiming()
    {
        if (started && !completed)
        {
            if (!reverse)
            {
                if (TimeScaleDependant)
                    currentTime += Time.deltaTime;
                else
                    currentTime += Time.realtimeSinceStartup - AgeManager.LastRealtimeSinceStartup;
                if (currentTime >= Duration)
                {
                    currentTime = Duration;
                    completed = true;
                }
                // StartAnimation sets the clock to -StartDelay and adding StartDelay brings it
                // back to 0, so repeats skip the start delay. The reverse branch does the same
                // with ReverseStartDelay.
                if (Repeating && completed)
                {
                    StartAnimation();
                    currentTime += StartDelay;
                }
            }
            else
            {
                if (TimeScaleDependant)
                    currentTime -= Time.deltaTime;
                else
                    currentTime -= Time.realtimeSinceStartup - AgeManager.LastRealtimeSinceStartup;
                if (currentTime <= 0.0f)
                {
                    currentTime = 0.0f;
                    completed = true;
                }
                if (Repeating && completed)
                {
                    StartAnimationReverse();
                    currentTime -= ReverseStartDelay;
                }
            }
        }
    }

    /// <summary>
    /// Time is clamped only on the delay side: a forward run treats negative time as 0, and a
    /// reverse run treats time above Duration as Duration. Example with min 0, max 10, Duration 2
    /// and time 0.5: LINEAR gives 2.5, SQUARE 0.625, SQUARE_ROOT 5. A non-positive Duration logs a
    /// warning and returns min.
    /// </summary>
    protected float EvaluateValue(float min, float max)
    {
        float result = min;
        if (Duration > 0.0f)
        {
            float tmpTime = currentTime;
            if (!reverse)
            {
                if (currentTime < 0.0f) tmpTime = 0.0f;
            }
            else
            {
                if (currentTime > Duration) tmpTime = Duration;
            }
            if (AnimationMode == AgeInterpolationMode.LINEAR)
            {
                result = tmpTime / Duration * (max - min) + min;
            }
            else if (AnimationMode == AgeInterpolationMode.SQUARE)
            {
                result = tmpTime / Duration * (tmpTime / Duration) * (max - min) + min;
            }
            else if (AnimationMode == AgeInterpolationMode.SQUARE_ROOT)
            {
                result = (Mathf.Sqrt(tmpTime / Duration)) * (max - min) + min;
            }
            else if (AnimationMode == AgeInterpolationMode.CURVE)
            {
                result = AnimationCurve.Evaluate(tmpTime / Duration) * (max - min) + min;
            }
        }
        else if (Duration <= 0.0f)
        {
            Cyrotor.Diagnostics.LogWarning("Non positive duration for modifier of object " + name);
        }
        return (result);
    }

    /// <summary>
    /// Subclasses that override this must call base first, or the cached components stay null at
    /// play time.
    /// </summary>
    protected virtual void Awake()
    {
        privateTransform = GetComponent<AgeTransform>();
        privateControl = GetComponent<AgeControl>();
        privatePrimitive = GetComponent<AgePrimitive>();
    }

    protected virtual void Start()
    {
        Init();
    }
}
