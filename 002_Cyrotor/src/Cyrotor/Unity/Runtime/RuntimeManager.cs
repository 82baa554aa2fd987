using Cyrotor.Unity.Framework;
using System;
using System.Collections;

namespace Cyrotor.Unity.Runtime
{
    /// <summary>
    /// Serves IRuntimeService. While igniting it seeds the RuntimeModule database, creates a runtime
    /// of RuntimeClass and loads the configured modules into it; once every manager is ignited it
    /// raises Created and then updates the runtime's state machine every frame.
    /// </summary>
    [Diagnostics.Tag("Runtime")]
    public class RuntimeManager : Manager, IRuntimeService
    {
        /// <summary>
        /// Set in the scene: the file of the RuntimeModule database.
        /// </summary>
        public string RuntimeModuleFilePath = "Public/Runtime/RuntimeModules.xml";

        /// <summary>
        /// Set in the scene: the urls of the modules to load, in load order.
        /// </summary>
        public string[] Configuration = new string[0];

        private Runtime loadedRuntime;

        public RuntimeManager()
        {
            this.RuntimeClass = typeof(Runtime);
        }

        public event EventHandler<RuntimeChangeEventArgs> RuntimeChange;

        public Runtime Runtime
        {
            get;
            private set;
        }

        protected Type RuntimeClass
        {
            get;
            set;
        }

        /// <summary>
        /// Loads the runtime before the service is registered, so that managers binding it find the
        /// modules' databases.
        /// </summary>
        public override IEnumerator BindServices()
        {
            yield return base.BindServices();
            if (!Databases.LoadDatabase<RuntimeModule>(Cyrotor.Unity.Framework.Path.GetFullPath(this.RuntimeModuleFilePath)))
            {
                this.SetLastError(Manager.ErrorState.MissingResources, "Failed to load the runtime modules from '{0}'.", this.RuntimeModuleFilePath);
            }
            else
            {
                Databases.Commit();
                this.loadedRuntime = (Runtime)Activator.CreateInstance(this.RuntimeClass);
                Coroutine loading = Coroutine.StartCoroutine(this.loadedRuntime.Load(Array.ConvertAll(this.Configuration, url => new RuntimeModuleConfiguration(url))), (sender, e) => this.SetLastError(Manager.ErrorState.MissingResources, "The runtime has failed to load: {0}", e.Exception.Message));
                while (!loading.IsFinished)
                {
                    yield return loading.Current;
                    loading.Run();
                }
                if (loading.LastException != null)
                {
                    // Unload rolls the databases back to the revision before the first module.
                    yield return this.loadedRuntime.Unload();
                    this.loadedRuntime = null;
                }
                else
                {
                    Diagnostics.Log("The runtime has loaded {0} module(s).", this.loadedRuntime.RuntimeModules.Count);
                }
            }
            Services.AddService<IRuntimeService>(this);
        }

        protected override IEnumerator Start()
        {
            yield return base.Start();
            // Managers that bind this service subscribe to RuntimeChange while they ignite, so
            // Created waits for all of them.
            while (Array.Exists((Manager[])FindObjectsOfType(typeof(Manager)), manager => !manager.HasBeenIgnited))
            {
                yield return null;
            }
            if (this.loadedRuntime == null)
            {
                yield break;
            }
            this.Runtime = this.loadedRuntime;
            this.Runtime.FiniteStateMachine.StateChange += this.FiniteStateMachine_StateChange;
            if (this.RuntimeChange != null)
            {
                this.RuntimeChange(this, new RuntimeChangeEventArgs(RuntimeChangeAction.Created, this.Runtime));
            }
        }

        private void FiniteStateMachine_StateChange(object sender, FiniteStateChangeEventArgs e)
        {
            if (e.Action == FiniteStateChangeAction.Begun)
            {
                Diagnostics.Log("The runtime has entered the state '{0}'.", e.State.GetType().Name);
            }
        }

        protected virtual void Update()
        {
            if (this.Runtime != null && this.Runtime.HasBeenLoaded)
            {
                this.Runtime.FiniteStateMachine.Update();
            }
        }
    }
}
