/*
 * Holds a list of names; ResourceManager loads it from each asset bundle and logs it.
 */
using UnityEngine;

namespace Cyrotor.Unity.Resources
{
	public class AssetBundleListing : ScriptableObject
	{
        public string[] Names;
    }
}
