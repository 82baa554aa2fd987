/*
 * Sets the object's local scale to the inspector value once, at Start.
 */
using UnityEngine;

public class ScaleOnStart : MonoBehaviour
{
    #region Exposed to Inspector
    [SerializeField]
    protected Vector3           scale;
    #endregion

    private void Start()
    {
        this.transform.localScale = this.scale;
    }
}
