/*
 * Parses a module reference string, keeping the first non-empty part before a '?' as the module
 * name.
 */
using System;
namespace Cyrotor.Unity.Runtime
{
    public class RuntimeModuleConfiguration
    {
        public static char[] Separators = new char[]
        {
            '?'
        };

        #region Constructor

        public RuntimeModuleConfiguration(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // Empty pieces are dropped, so "Core?x=1" and "Core??" both give Core. A null or
                // empty url leaves ModuleName unset.
                string[] array = url.Split(RuntimeModuleConfiguration.Separators, StringSplitOptions.RemoveEmptyEntries);
                this.ModuleName = array[0];
            }
        }

        #endregion Constructor

        public StaticString ModuleName
        {
            get;
            private set;
        }
    }
}
