/*
 * Sets the AgePrimitiveImage on this object to the dynamic texture found at the serialized
 * texturePath, when AutoLoad is called.
 */
using UnityEngine;

using Cyrotor;

public class DynamicTextureAutoLoader : MonoBehaviour
{
	public void AutoLoad()
	{
        AgePrimitiveImage mainPageImage = this.GetComponent<AgePrimitiveImage>();
        mainPageImage.Image = AgeManager.Instance.FindDynamicTexture(this.texturePath, false);
	}

    [SerializeField]
    private string texturePath;
}
