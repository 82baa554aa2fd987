/*
 * Base for module plugins. Both hooks do nothing by default, and Runtime calls LoadPlugin on each
 * plugin of a module it is loading.
 */
using System.Xml.Serialization;

namespace Cyrotor.Unity.Runtime
{
    [Diagnostics.Tag("Runtime")]
    public abstract class RuntimePlugin
    {
        protected RuntimePlugin()
        {
        }

        public virtual void LoadPlugin()
        {
        }
        public virtual void UnloadPlugin()
        {
        }
    }
}
