/*
 * Service that loads Unity resources by path and, during binding, opens each asset bundle found on
 * disk to log the names listed inside it. BindServices first lists the .assetbundle files in the
 * configured folder and steps through them one bundle at a time. Only then does it register itself
 * as the resource management service.
 */
using Cyrotor.Unity.Framework;
using System.Collections;
using UnityEngine;
using Path = Cyrotor.Unity.Framework.Path;
using Error = Cyrotor.Unity.Framework.Manager.ErrorState;

namespace Cyrotor.Unity.Resources
{
    public class ResourceManager : Manager, IService, IResourceManagementService
    {
        public string AssetBundlesFolder = "Public/AssetBundles";

        public override IEnumerator BindServices()
        {
            yield return base.BindServices();
            yield return LoadAssetBundles();
            Cyrotor.Unity.Framework.Services.AddService<IResourceManagementService>(this);
        }

        public Object Load(string path)
        {
            return UnityEngine.Resources.Load(path);
        }
        public Object Load(string path, System.Type type)
        {
            return UnityEngine.Resources.Load(path, type);
        }

        /// <summary>
        /// Waits for the WWW download and looks for a listing asset named "#AssetBundleListing". It
        /// logs that listing's names, then unloads the bundle together with any objects loaded from
        /// it.
        /// </summary>
        private IEnumerator LoadAssetBundle(string url)
        {
            this.SetLastError(Error.None, "Loading asset bundle from url '{0}'...", url);
            WWW asset = new WWW(url);
            yield return asset;
            AssetBundle bundle = asset.assetBundle;
            AssetBundleListing info = bundle.Load("#AssetBundleListing") as AssetBundleListing;
            if (info != null)
            {
                foreach (string name in info.Names)
                {
                    UnityEngine.Debug.Log("-- " + name);
                }
            }
            asset.assetBundle.Unload(true);
            yield break;
        }
        private IEnumerator LoadAssetBundles()
        {
            string applicationPath = Cyrotor.Unity.Framework.Path.GetFullPath(this.AssetBundlesFolder);
            string[] files = null;
            // A missing or unreadable folder is caught and leaves no files, so binding continues
            // without bundles.
            try
            {
                files = System.IO.Directory.GetFiles(applicationPath, "*.assetbundle");
            }
            catch
            { }
            if (files == null)
            {
                yield break;
            }
            if (files.Length == 0)
            {
                yield break;
            }
            foreach (string file in files)
            {
                string url = "file://" + file.Replace('\\', '/');
                Coroutine coroutine = Coroutine.StartCoroutine(this.LoadAssetBundle(url), null);
                // Steps the inner coroutine once per frame until it finishes, so bundles load
                // strictly one after another.
                while (!coroutine.IsFinished)
                {
                    coroutine.Run();
                    yield return null;
                }
            }
            yield break;
        }
    }
}
