/*
 * Init spawns one sprite variant prefab under spriteContainer, picked by the index modulo the
 * number of variants. It places the prefab at the container's origin with no rotation.
 */
using UnityEngine;

public class SpriteVariance : MonoBehaviour
{
    public void Init(int spriteIndex)
    {
        // Index 7 with three variants picks entry 1. An empty variant array makes the modulo
        // divide by zero.
        GameObject spriteVariant = (GameObject)Instantiate(this.spriteVariants[spriteIndex % this.spriteVariants.Length]);
        spriteVariant.transform.parent = this.spriteContainer.transform;
        spriteVariant.transform.localPosition = Vector3.zero;
        spriteVariant.transform.localRotation = Quaternion.identity;
    }

    [SerializeField]
    private GameObject[] spriteVariants;
    
    [SerializeField]
    private GameObject spriteContainer;
}
