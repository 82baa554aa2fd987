/*
 * Plays the burning run animation in one direction and moves the fire particles to the mirrored
 * side, at x -0.07 or 0.07.
 */
using UnityEngine;

public class Teaser2Mob2 : MonoBehaviour
{
	[SerializeField] private SpriteAnimationRuntime anim;
	[SerializeField] private ParticleSystem fireParticles;

	private void RunLeft()
	{
		this.anim.SetAnimDirection(Vector3.right);
	    this.anim.Play("Ogre02_run_burning", true);

		this.fireParticles.transform.localPosition = new Vector3(-0.07f, -0.31f, 0);
	}
	
	private void RunRight()
	{
	    this.anim.SetAnimDirection(Vector3.left);
	    this.anim.Play("Ogre02_run_burning", true);

		this.fireParticles.transform.localPosition = new Vector3(0.07f, -0.31f, 0);
	}
}
