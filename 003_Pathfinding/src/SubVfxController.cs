/*
 * Plays or stops a set of particle systems together, optionally with their children. In Start, it
 * can do either automatically, according to the serialized onStart choice.
 */
using UnityEngine;

using Cyrotor;

public class SubVfxController : MonoBehaviour
{
    protected enum ActionType
    {
        Nothing,
        Play,
        Stop
    }

    public void Play()
    {
        for (int i = 0; i < this.particleSystems.Length; i++)
        {
            Diagnostics.Assert(this.particleSystems[i] != null);
            // applyOnChildren is passed as the withChildren argument, so child systems start too
            // when it is true.
            this.particleSystems[i].Play(this.applyOnChildren);
        }
    }

    public void Stop()
    {
        for (int i = 0; i < this.particleSystems.Length; i++)
        {
            Diagnostics.Assert(this.particleSystems[i] != null);
            // Stops with the same withChildren rule, so a child system is stopped only when
            // applyOnChildren is true.
            this.particleSystems[i].Stop(this.applyOnChildren);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Logs the chosen start action each time Start runs.
        Diagnostics.Log("OnStart " + this.onStart);

        switch (this.onStart)
        {
            // Nothing leaves each particle system as its own settings start it.
            case ActionType.Nothing:
                break;

            case ActionType.Play:
                this.Play();
                break;

            case ActionType.Stop:
                this.Stop();
                break;
        }
    }

    #region Attributes
    [SerializeField]
    protected bool applyOnChildren;

    [SerializeField]
    protected ActionType onStart;

    [SerializeField]
    protected ParticleSystem[] particleSystems;
    #endregion
}
