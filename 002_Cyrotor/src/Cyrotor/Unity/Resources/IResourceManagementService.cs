using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Resources
{
    /// <summary>
    /// Loads resources by path.
    /// </summary>
    public interface IResourceManagementService : IService
    {
        UnityEngine.Object Load(string path);

        UnityEngine.Object Load(string path, System.Type type);
    }
}
