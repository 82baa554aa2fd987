/*
 * Loads a set of runtime modules described by a configuration and can unload them later. Load
 * records the current database revision, stores the configuration, fetches each named module from
 * the RuntimeModule database and runs its plugins' LoadPlugin in order, then commits the
 * databases. Unload releases the module list and rolls the databases back to the recorded
 * revision. Load, Unload and the module steps are enumerators meant to be driven as coroutines.
 */
using Cyrotor.Unity.Framework;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor.Unity.Runtime
{
    [Diagnostics.Tag("Runtime")]
    public class Runtime
    {
        private Coroutine coroutine;
        private List<RuntimeModule> runtimeModules;

        #region Constructor/Destructor

        public Runtime()
        {
            this.Configuration = new RuntimeModuleConfiguration[0];
            this.FiniteStateMachine = new FiniteStateMachine();
            // -1 means no revision is recorded, so Unload skips the rollback.
            this.LastRevision = -1;
        }
        ~Runtime()
        {
        }

        #endregion Constructor/Destructor

        public RuntimeModuleConfiguration[] Configuration
        {
            get;
            private set;
        }

        public Cyrotor.Unity.Framework.FiniteStateMachine FiniteStateMachine
        {
            get;
            private set;
        }
        public bool HasBeenLoaded
        {
            get;
            private set;
        }

        public int LastRevision
        {
            get;
            private set;
        }
        /// <summary>
        /// Only usable after Load has created the list; Unload sets it back to null.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<RuntimeModule> RuntimeModules
        {
            get
            {
                return this.runtimeModules.AsReadOnly();
            }
        }

        /// <summary>
        /// A second call while loaded is ignored with a warning, so Unload must run before another
        /// configuration can be loaded. If a step throws, HasBeenLoaded stays false but
        /// LastRevision is already set, so a later Unload still rolls back.
        /// </summary>
        internal System.Collections.IEnumerator Load(RuntimeModuleConfiguration[] configuration)
        {
            if (this.HasBeenLoaded)
            {
                Diagnostics.LogWarning("The runtime has already been loaded, ignoring the new configuration...");
                yield break;
            }
            // Recorded before any plugin runs, so Unload's rollback targets the state from before
            // this load.
            this.LastRevision = Framework.Databases.CurrentRevision;
            yield return this.Coroutine_LoadConfiguration(configuration);
            yield return this.Coroutine_LoadModules();
            // Commit runs only after every module has loaded; a thrown exception skips it.
            Framework.Databases.Commit();
            this.HasBeenLoaded = true;
            yield break;
        }
        internal System.Collections.IEnumerator Unload()
        {
            if (this.runtimeModules != null)
            {
                foreach (RuntimeModule runtimeModule in this.runtimeModules)
                {
                    yield return Coroutine_UnloadModule(runtimeModule);
                }
                this.runtimeModules = null;
            }
            // Example: if Load recorded revision 4, Unload rolls back to 4 and resets LastRevision
            // to -1, so a second Unload leaves the databases alone.
            if (this.LastRevision != -1)
            {
                Framework.Databases.RollbackTo(this.LastRevision);
                this.LastRevision = -1;
            }
            this.HasBeenLoaded = false;
            yield break;
        }

        private System.Collections.IEnumerator Coroutine_LoadConfiguration(RuntimeModuleConfiguration[] configuration)
        {
            if (configuration == null)
            {
                throw new RuntimeException("Runtime configuration is null.");
            }
            if (configuration.Length == 0)
            {
                throw new RuntimeException("Runtime configuration is empty.");
            }
            this.Configuration = configuration;
            yield break;
        }
        /// <summary>
        /// The module is added to the list only after all its plugins have loaded, so a failing
        /// plugin leaves it out.
        /// </summary>
        private System.Collections.IEnumerator Coroutine_LoadModule(RuntimeModule runtimeModule)
        {
            Diagnostics.Assert(runtimeModule != null);
            Diagnostics.Log("Loading runtime module '{0}'...", new object[]
            {
                runtimeModule.Name
            });
            yield return this.Coroutine_LoadModulePlugins(runtimeModule);
            this.runtimeModules.Add(runtimeModule);
            yield break;
        }
        private System.Collections.IEnumerator Coroutine_LoadModuleDependencies(RuntimeModule runtimeModule)
        {
            Diagnostics.Assert(runtimeModule != null);
            yield break;
        }
        /// <summary>
        /// Calls LoadPlugin synchronously on each plugin in array order. An exception from any
        /// plugin propagates and stops the remaining plugins and modules. A module with no Plugins
        /// array loads nothing.
        /// </summary>
        private System.Collections.IEnumerator Coroutine_LoadModulePlugins(RuntimeModule runtimeModule)
        {
            Diagnostics.Assert(runtimeModule != null);
            if (runtimeModule.Plugins == null)
            {
                yield break;
            }
            int index = 0;
            while (index < runtimeModule.Plugins.Length)
            {
                RuntimePlugin plugin = runtimeModule.Plugins[index];
                plugin.LoadPlugin();
                index++;
            }
            yield break;
        }
        private IEnumerator Coroutine_LoadModules()
        {
            if (this.Configuration == null)
            {
                throw new RuntimeException("Runtime configuration is null.");
            }
            if (this.Configuration.Length == 0)
            {
                throw new RuntimeException("Runtime configuration is empty.");
            }
            // Expects no list from an earlier load; after a failed Load, Unload clears it.
            Diagnostics.Assert(this.runtimeModules == null);
            this.runtimeModules = new List<RuntimeModule>();
            IDatabase<RuntimeModule> runtimeModuleDatabase = Databases.GetDatabase<RuntimeModule>(false);
            int index = 0;
            while (index < this.Configuration.Length)
            {
                RuntimeModuleConfiguration configuration = this.Configuration[index];
                if (configuration.ModuleName == StaticString.Empty)
                {
                    throw new RuntimeException("Runtime module name is null or empty.");
                }
                RuntimeModule module = null;
                // Modules load in configuration order, and an empty or unknown name throws before
                // that module's plugins run.
                if (!runtimeModuleDatabase.TryGetValue(configuration.ModuleName, out module))
                {
                    throw new RuntimeException("Failed to retrieve runtime module '" + configuration.ModuleName + "' from the database.");
                }
                yield return this.Coroutine_LoadModuleDependencies(module);
                yield return this.Coroutine_LoadModule(module);
                index++;
            }
            yield break;
        }
        private IEnumerator Coroutine_UnloadModule(RuntimeModule runtimeModule)
        {
            Diagnostics.Assert(runtimeModule != null);
            yield break;
        }
    }
}
