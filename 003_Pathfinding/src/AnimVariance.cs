/*
 * Starts the clip at a random point, so identical objects animate out of step.
 */
using UnityEngine;

public class AnimVariance : MonoBehaviour
{
    void OnEnable()
    {
        animation[animation.clip.name].normalizedTime = Random.Range(0.0f, 1.0f);
    }
}
