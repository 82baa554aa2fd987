// Stand-in for the iTween tweening script: each call adds an iTween component to the target, which moves,
// rotates, scales, shakes or feeds a value over "time" seconds of scaled time in its Update, then removes itself
// (a "pingPong" loop runs back and forth until the component is destroyed).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Kind kind;
	private Hashtable args;
	private float time;
	private float elapsed;
	private EaseType easeType;
	private LoopType loopType;
	private Vector3 start;
	private Vector3 applied;

	public enum EaseType
	{
		easeOutExpo,
		linear,
		easeOutBounce
	}

	public enum LoopType
	{
		none,
		pingPong
	}

	private enum Kind
	{
		MoveBy,
		RotateBy,
		ScaleTo,
		ShakePosition,
		ValueTo
	}

	/// <summary>Moves by "amount" (world units).</summary>
	public static void MoveBy(GameObject target, Hashtable args)
	{
		iTween.Launch(target, Kind.MoveBy, args);
	}

	/// <summary>Turns by "amount" (in whole turns about each local axis).</summary>
	public static void RotateBy(GameObject target, Hashtable args)
	{
		iTween.Launch(target, Kind.RotateBy, args);
	}

	/// <summary>Scales to "scale".</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		iTween.Launch(target, Kind.ScaleTo, args);
	}

	/// <summary>Shakes by up to "amount" around the position, fading out, then puts the object back.</summary>
	public static void ShakePosition(GameObject target, Hashtable args)
	{
		iTween.Launch(target, Kind.ShakePosition, args);
	}

	/// <summary>Sends the "onupdate" message to the target with a value going from "from" to "to".</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween.Launch(target, Kind.ValueTo, args);
	}

	private static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		tween.time = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween.easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		tween.loopType = args.Contains("looptype") ? (LoopType)args["looptype"] : LoopType.none;
		tween.start = kind == Kind.ScaleTo ? target.transform.localScale : Vector3.zero;
	}

	private static float Ease(EaseType easeType, float t)
	{
		switch (easeType)
		{
			case EaseType.linear:
				return t;
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) return (7.5625f * (t -= 1.5f / 2.75f) * t) + 0.75f;
				if (t < 2.5f / 2.75f) return (7.5625f * (t -= 2.25f / 2.75f) * t) + 0.9375f;
				return (7.5625f * (t -= 2.625f / 2.75f) * t) + 0.984375f;
			default:
				return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		}
	}

	private void Update()
	{
		this.elapsed += Time.deltaTime;
		float percentage = this.time <= 0f ? 1f : this.elapsed / this.time;
		bool done = this.loopType == LoopType.none && percentage >= 1f;
		if (this.loopType == LoopType.pingPong)
		{
			// Odd rounds play backwards.
			int round = (int)percentage;
			percentage -= round;
			percentage = round % 2 == 1 ? 1f - percentage : percentage;
		}
		float eased = iTween.Ease(this.easeType, Mathf.Min(percentage, 1f));
		Vector3 amount = this.args.Contains("amount") ? (Vector3)this.args["amount"] : Vector3.zero;
		Vector3 previous = this.applied;
		switch (this.kind)
		{
			case Kind.MoveBy:
				this.applied = amount * eased;
				this.transform.position += this.applied - previous;
				break;
			case Kind.RotateBy:
				this.applied = amount * (360f * eased);
				this.transform.localRotation = this.transform.localRotation * Quaternion.Euler(this.applied - previous);
				break;
			case Kind.ScaleTo:
				this.transform.localScale = Vector3.Lerp(this.start, (Vector3)this.args["scale"], eased);
				break;
			case Kind.ShakePosition:
				float fade = done ? 0f : 1f - percentage;
				this.applied = new Vector3(UnityEngine.Random.Range(-amount.x, amount.x), UnityEngine.Random.Range(-amount.y, amount.y), UnityEngine.Random.Range(-amount.z, amount.z)) * fade;
				this.transform.position += this.applied - previous;
				break;
			case Kind.ValueTo:
				float from = Convert.ToSingle(this.args["from"]);
				this.gameObject.SendMessage((string)this.args["onupdate"], from + ((Convert.ToSingle(this.args["to"]) - from) * eased), SendMessageOptions.DontRequireReceiver);
				break;
		}
		if (done)
			UnityEngine.Object.Destroy(this);
	}
}
