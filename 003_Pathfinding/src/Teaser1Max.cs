/*
 * Flashes muzzle effects when the sprite animation on the same object fires an OnGunShot event:
 * both particle systems play along with their children, and the light turns on for 0.06 seconds.
 */
using UnityEngine;

public class Teaser1Max : MonoBehaviour
{
	[SerializeField] private ParticleSystem teaser1MuzzleParticles;
	[SerializeField] private ParticleSystem teaser2MuzzleParticles;
	[SerializeField] private Light muzzleLight;

    void Awake()
	{
		SpriteAnimationRuntime anim = this.GetComponent<SpriteAnimationRuntime>();
        anim.OnAnimEvent += OnAnimEvent;
    }
	
	private void OnAnimEvent(string eventName)
	{
		switch(eventName)
		{
		case "OnGunShot":
			this.teaser1MuzzleParticles.Play(true);
			this.teaser2MuzzleParticles.Play(true);
            this.muzzleLight.enabled = true;
            Invoke("DisableMuzzleLight", 0.06f);
			break;
		}
	}

	private void DisableMuzzleLight()
    {
        this.muzzleLight.enabled = false;
	}
}
