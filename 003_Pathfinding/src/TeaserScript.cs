/*
 * Plays a timed cutscene across two camera views. Start runs as a coroutine when the scene begins
 * and steps through fixed waits. At each step it triggers sprite animations, iTween moves, shakes
 * and rotations, particle effects and light changes. Awake gathers the active TeaserRigidbody
 * objects beforehand so they can all be launched when the first ogre slides. A value tween drives
 * the room light's shadow strength through a callback. Context menu commands show either view full
 * screen or both stacked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeaserScript : MonoBehaviour {

	[SerializeField] SpriteAnimationRuntime max;
	[SerializeField] SpriteAnimationRuntime tank;
	[SerializeField] SpriteAnimationRuntime girl;
	[SerializeField] GameObject teaser1Door;
	[SerializeField] Light roomLight;
	[SerializeField] ParticleSystem lightParticles;
	[SerializeField] Camera teaser1Cam;

	[SerializeField] SpriteAnimationRuntime mob1;
	[SerializeField] SpriteAnimationRuntime mob2;
	[SerializeField] SpriteAnimationRuntime mob3;
	[SerializeField] Light mob2LightTeaser1;
	[SerializeField] Light mob2LightTeaser2;
	[SerializeField] GameObject teaser2Door;
	[SerializeField] GameObject oldDoor;
	[SerializeField] GameObject battleShip;
	[SerializeField] ParticleSystem[] mob1SplashParticles;
	[SerializeField] ParticleSystem mob2FireStartParticles;
	[SerializeField] ParticleSystem mob2FireBurningParticles;
	[SerializeField] ParticleSystem mob2SplashParticles;
	[SerializeField] ParticleSystem rocksParticles;
	[SerializeField] Camera teaser2Cam;

	TeaserRigidbody[] rigidbodies;

	void Awake() {
		// Collected in Awake, before Start runs, so the array is ready at the slide; objects
		// inactive at this point are not found.
		rigidbodies = (TeaserRigidbody[])FindObjectsOfType(typeof(TeaserRigidbody));
	}

	/// <summary>
	/// Each yield pauses the coroutine for the given seconds, so the waits add up to a timeline:
	/// 2.5 + 1.5 puts the ship's move at four seconds.
	/// </summary>
	IEnumerator Start() {

		girl.Play("Sleep", true, string.Empty);
		tank.Play("Sleep", true, string.Empty);
		max.Play("Sleep", true, string.Empty);
		mob1.Play("Ogre01_sleep", true, string.Empty);
		mob2.Play("Ogre02_eat", true, string.Empty);
		mob3.Play("Ogre03_eat", true, string.Empty);

		yield return new WaitForSeconds(2.5f);

		mob1.Play("Ogre01_wakeup");

		yield return new WaitForSeconds(1.5f);

		// iTween reads its options from a Hashtable: amount is a relative offset and time is in
		// seconds.
		Hashtable ht = new Hashtable();
		ht.Add("amount", new Vector3(-600, 0, 0));
		ht.Add("time", 1);
		ht.Add("easetype", iTween.EaseType.linear);
		iTween.MoveBy(battleShip, ht);

		// The wait ends 0.666 s into the 1 s ship move, so the ogre slides for the remaining 0.333
		// s and both moves finish together.
		yield return new WaitForSeconds(0.666f);

		ht = new Hashtable();
		ht.Add("amount", new Vector3(-168, 0, 0));
		ht.Add("time", 0.333f);
		ht.Add("easetype", iTween.EaseType.linear);
		iTween.MoveBy(mob1.transform.parent.gameObject, ht);
		mob1.Play("Ogre01_Slide");

		// Each loose rigidbody then waits its own hitDelay before being hit.
		foreach (TeaserRigidbody teaserRigidbody in rigidbodies) {
			teaserRigidbody.Init();
		}

		yield return new WaitForSeconds(0.333f);

		mob1.Play("Ogre01_paflemob");
		foreach (ParticleSystem splashParticles in mob1SplashParticles) {
			splashParticles.Play(true);
		}
		// Each view's camera gets its own shake so both views jolt on impact.
		ht = new Hashtable();
		ht.Add("amount", new Vector3(10, 0, 0));
		ht.Add("time", 1);
		iTween.ShakePosition(teaser1Cam.gameObject, ht);
		ht = new Hashtable();
		ht.Add("amount", new Vector3(10, 0, 0));
		ht.Add("time", 1);
		iTween.ShakePosition(teaser2Cam.gameObject, ht);

		yield return new WaitForSeconds(1f);

		rocksParticles.Play(true);
		// Rocks are looked up here rather than in Awake, so only those active at this moment are
		// launched.
		Teaser2Rock[] rocks = (Teaser2Rock[])FindObjectsOfType(typeof(Teaser2Rock));
		foreach (Teaser2Rock rock in rocks) {
			rock.Init();
		}

		yield return new WaitForSeconds(2f);

		mob2.Play("Ogre02_check_burn", false, "Ogre02_BurningIdle");
		yield return new WaitForSeconds(1f);
		mob2FireStartParticles.Play(true);
		yield return new WaitForSeconds(1f);
		mob2FireBurningParticles.Play(true);
		mob2LightTeaser1.enabled = true;
		mob2LightTeaser2.enabled = true;
		girl.Play("WakeUp");
		tank.Play("WakeUp");
		max.Play("WakeUp");

		yield return new WaitForSeconds(0.5f);

		// The fire is shifted to a new local offset here and moved again when the door is crushed.
		mob2FireBurningParticles.transform.localPosition = new Vector3(0.08f, -0.32f, 0);

		yield return new WaitForSeconds(1.5f);

		// Plays the default legacy Animation clip on the ogre's parent object.
		mob2.transform.parent.animation.Play();

		yield return new WaitForSeconds(1f);

		girl.Play("StandUp", false, "Idle");
		tank.Play("StandUp", false, "Idle");
		max.Play("StandUp", false, "Idle");

		// Tweens a value from 0 to 1 over 0.5 s. iTween calls SetRoomLightShadowStrength on this
		// object with each step, so the shadows fade in.
		ht = new Hashtable();
		ht.Add("from", 0);
		ht.Add("to", 1);
		ht.Add("time", 0.5f);
		ht.Add("onupdate", "SetRoomLightShadowStrength");
		iTween.ValueTo(gameObject, ht);

		yield return new WaitForSeconds(0.5f);

		ht = new Hashtable();
		ht.Add("amount", new Vector3(-200, 0, 0));
		ht.Add("time", 3);
		ht.Add("easetype", iTween.EaseType.linear);
		iTween.MoveBy(mob2LightTeaser1.gameObject, ht);

		yield return new WaitForSeconds(1f);

		girl.Play("LightReaction");
		tank.Play("LightReaction");
		max.Play("LightReaction");

		yield return new WaitForSeconds(3f);

		mob2FireBurningParticles.transform.localPosition = new Vector3(0, -0.34f, 0);
		mob2.Play("Ogre02_CrushDoor01");

		ht = new Hashtable();
		ht.Add("amount", new Vector3(4, 0, 0));
		ht.Add("time", 1);
		iTween.ShakePosition(teaser1Door, ht);
		ht = new Hashtable();
		ht.Add("amount", new Vector3(4, 0, 0));
		ht.Add("time", 1);
		iTween.ShakePosition(teaser2Door, ht);

		girl.Play("Surprise");
		tank.Play("Surprise");
		max.Play("Surprise");

		yield return new WaitForSeconds(2f);

		// iTween RotateBy amounts are fractions of a full turn, so 0.25 is 90 degrees; the two
		// doors turn in opposite directions.
		ht = new Hashtable();
		ht.Add("amount", new Vector3(-0.25f, 0, 0));
		ht.Add("time", 1.5f);
		ht.Add("easetype", iTween.EaseType.easeOutBounce);
		iTween.RotateBy(teaser1Door, ht);
		Destroy(oldDoor);
		// Reparenting the ogre's parent under teaser2Door makes the ogre follow that door as it
		// rotates and scales.
		mob2.transform.parent.parent = teaser2Door.transform;
		ht = new Hashtable();
		ht.Add("amount", new Vector3(0.25f, 0, 0));
		ht.Add("time", 1.5f);
		ht.Add("easetype", iTween.EaseType.easeOutBounce);
		iTween.RotateBy(teaser2Door, ht);
		ht = new Hashtable();
		// Squashes the door to half depth over one second.
		ht.Add("scale", new Vector3(1, 1, 0.5f));
		ht.Add("time", 1);
		ht.Add("easetype", iTween.EaseType.linear);
		iTween.ScaleTo(teaser2Door, ht);

		yield return new WaitForSeconds(0.5f);

		mob2SplashParticles.Play(true);
		mob2FireBurningParticles.Stop(true);

		yield return new WaitForSeconds(1.5f);

		// Max walks 32 units over 1.5 s, and the 1.5 s wait below stops him as the move ends.
		ht = new Hashtable();
		ht.Add("amount", new Vector3(-32, 0, 0));
		ht.Add("time", 1.5f);
		ht.Add("easetype", iTween.EaseType.linear);
		iTween.MoveBy(max.transform.parent.gameObject, ht);
		max.Play("Walk", true, string.Empty);
		mob3.Play("Ogre03_check", true, string.Empty);

		yield return new WaitForSeconds(1.5f);

		max.Stop();

		yield return new WaitForSeconds(0.5f);

		max.Play("Shoot");

		yield return new WaitForSeconds(0.5f);

		mob3.Play("Ogre03_headshot");
	}

	/// <summary>
	/// Callback for the shadow tween above; it receives values from 0 to 1.
	/// </summary>
	void SetRoomLightShadowStrength(float shadowStrength) {
		roomLight.light.shadowStrength = shadowStrength;
	}

	#region debug
	void OnGUI() {
	}

	/// <summary>
	/// These editor commands choose which cameras are active and set their viewport rects in
	/// normalized screen coordinates.
	/// </summary>
	[ContextMenu("Teaser1Only")]
	void Teaser1Only() {
		teaser1Cam.gameObject.SetActive(true);
		teaser1Cam.rect = new Rect(0, 0, 1, 1);
		teaser2Cam.gameObject.SetActive(false);
	}

	[ContextMenu("Teaser2Only")]
	void Teaser2Only() {
		teaser1Cam.gameObject.SetActive(false);
		teaser2Cam.gameObject.SetActive(true);
		teaser2Cam.rect = new Rect(0, 0, 1, 1);
	}

	[ContextMenu("Teaser1And2")]
	void Teaser1And2() {
		teaser1Cam.gameObject.SetActive(true);
		// Teaser 1 takes the top half of the screen, starting at y = 0.5, and teaser 2 takes the
		// bottom half.
		teaser1Cam.rect = new Rect(0, 0.5f, 1, 0.5f);
		teaser2Cam.gameObject.SetActive(true);
		teaser2Cam.rect = new Rect(0, 0, 1, 0.5f);
	}
	#endregion
}
