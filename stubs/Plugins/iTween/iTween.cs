// Stands in for iTween: tweens a GameObject over frames with the Hash's time, delay, easetype, looptype and its start/update/complete messages.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeOutExpo, easeInBounce, easeOutBounce, easeInOutBounce, easeOutBack, easeOutElastic }
	public enum LoopType { none, loop, pingPong }

	public string type;
	public string method;
	private Hashtable args;
	private float time, delay, elapsed;
	private EaseType easeType;
	private LoopType loopType;
	private bool isLocal, running, reverse, stopped;
	private Vector3 from, to, amount, scaleBack;
	private Vector3[] path;
	private AudioSource audioSource;

	public static Hashtable Hash(params object[] args)
	{
		var hash = new Hashtable(args.Length / 2);
		// With an odd number of arguments the last key is dropped silently, while iTween logs an
		// error and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scale", "from"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, "audio", "to"); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, Hash("amount", amount, "time", time), "punch", "scale"); }

	public static void PutOnPath(GameObject target, Vector3[] path, float percent)
	{
		target.transform.position = PathPoint(path, percent);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) tween.Dispose();
	}

	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) if (tween.IsOfType(type)) tween.Dispose();
	}

	public static int Count(string type)
	{
		return FindObjectsOfType<iTween>().Count(x => !x.stopped && x.IsOfType(type));
	}

	private static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		var clean = new Hashtable(args.Count);
		foreach (DictionaryEntry entry in args)
		{
			object value = entry.Value is int ? (float)(int)entry.Value : entry.Value is double ? (float)(double)entry.Value : entry.Value;
			clean[entry.Key.ToString().ToLowerInvariant()] = value;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.method = method;
		tween.args = clean;
		tween.time = tween.Float("time", 1f);
		tween.delay = tween.Float("delay", 0f);
		tween.isLocal = clean["islocal"] is bool && (bool)clean["islocal"];
		// Only an EaseType value is read; iTween also accepts the ease's name as a string, which
		// here falls back to the default ease.
		tween.easeType = clean["easetype"] is EaseType ? (EaseType)clean["easetype"] : type == "shake" || type == "punch" ? EaseType.linear : EaseType.easeOutExpo;
		// As with the ease, a loop type given as a string is ignored and gives LoopType.none.
		tween.loopType = clean["looptype"] is LoopType ? (LoopType)clean["looptype"] : LoopType.none;
		if (type == "scale" && method == "from")
		{
			tween.scaleBack = target.transform.localScale;
			target.transform.localScale = tween.Target(target.transform.localScale, "scale");
		}
	}

	private void Update()
	{
		if (this.stopped) return;
		if (!this.running)
		{
			// Always scaled time: the "ignoretimescale" key is never read, unlike iTween, which
			// can run on real time.
			this.delay -= Time.deltaTime;
			if (this.delay > 0f) return;
			this.running = true;
			this.Begin();
			if (this.stopped) return;
		}
		this.elapsed += Time.deltaTime;
		float percent = this.time > 0f ? Mathf.Clamp01(this.elapsed / this.time) : 1f;
		this.Apply(percent);
		this.Callback("onupdate");
		if (percent < 1f) return;
		if (this.loopType == LoopType.none) this.Dispose();
		else
		{
			this.elapsed = 0f;
			if (this.loopType == LoopType.pingPong) this.reverse = !this.reverse;
		}
		this.Callback("oncomplete");
	}

	private void Begin()
	{
		if (this.type != "value")
		{
			foreach (iTween other in this.GetComponents<iTween>())
			{
				// The running tween of the same kind is always stopped; iTween instead stops the
				// new tween when the running one has identical arguments.
				if (other != this && other.running && other.type == this.type && other.method == this.method) other.Dispose();
			}
		}
		Transform t = this.transform;
		switch (this.type)
		{
			case "move":
				this.from = this.isLocal ? t.localPosition : t.position;
				object points = this.args["path"];
				if (points is Transform[]) points = ((Transform[])points).Select(x => x.position).ToArray();
				if (points is Vector3[])
				{
					bool toPath = !(this.args["movetopath"] is bool) || (bool)this.args["movetopath"];
					this.path = toPath ? new[] { this.from }.Concat((Vector3[])points).ToArray() : (Vector3[])points;
				}
				this.to = this.Target(this.from, "position");
				if (this.args["speed"] is float) this.time = Vector3.Distance(this.from, this.to) / (float)this.args["speed"];
				break;
			case "scale":
				this.from = t.localScale;
				this.to = this.method == "from" ? this.scaleBack : this.Target(this.from, "scale");
				break;
			case "rotate":
				this.from = this.isLocal ? t.localEulerAngles : t.eulerAngles;
				Vector3 target = this.Target(this.from, "rotation");
				this.to = new Vector3(this.from.x + DeltaAngle(this.from.x, target.x), this.from.y + DeltaAngle(this.from.y, target.y), this.from.z + DeltaAngle(this.from.z, target.z));
				break;
			case "shake":
				this.from = this.isLocal ? t.localPosition : t.position;
				this.amount = this.Target(Vector3.zero, "amount");
				break;
			case "punch":
				this.from = t.localScale;
				this.amount = this.Target(Vector3.zero, "amount");
				break;
			case "audio":
				this.audioSource = this.args["audiosource"] as AudioSource ?? this.GetComponent<AudioSource>();
				// Stops without a message, while iTween logs an error when it finds no
				// AudioSource.
				if (this.audioSource == null) { this.Dispose(); return; }
				this.from = new Vector3(this.audioSource.volume, this.audioSource.pitch, 0f);
				this.to = new Vector3(this.Float("volume", this.from.x), this.Float("pitch", this.from.y), 0f);
				break;
		}
		this.Callback("onstart");
	}

	private void Apply(float percent)
	{
		float e = Ease(this.easeType, this.reverse ? 1f - percent : percent);
		Vector3 value = this.from + (this.to - this.from) * e;
		Transform t = this.transform;
		switch (this.type)
		{
			case "move":
				if (this.path != null) value = PathPoint(this.path, e);
				if (this.isLocal) t.localPosition = value; else t.position = value;
				break;
			case "scale":
				t.localScale = value;
				break;
			case "rotate":
				if (this.isLocal) t.localEulerAngles = value; else t.eulerAngles = value;
				break;
			case "shake":
				Vector3 shake = percent >= 1f ? Vector3.zero : new Vector3(this.amount.x * Random.Range(-1f, 1f), this.amount.y * Random.Range(-1f, 1f), this.amount.z * Random.Range(-1f, 1f)) * (1f - percent);
				if (this.isLocal) t.localPosition = this.from + shake; else t.position = this.from + shake;
				break;
			case "punch":
				t.localScale = this.from + this.amount * (Mathf.Sin(percent * Mathf.PI * 4f) * (1f - percent));
				break;
			case "value":
				this.args["onupdateparams"] = LerpValue(this.args["from"], this.args["to"], e);
				break;
			case "audio":
				this.audioSource.volume = value.x;
				this.audioSource.pitch = value.y;
				break;
		}
	}

	private void Callback(string name)
	{
		object callback = this.args[name];
		if (callback == null) return;
		object parameter = this.args[name + "params"];
		if (callback is Action<object>)
		{
			((Action<object>)callback)(parameter);
			return;
		}
		GameObject target = this.args[name + "target"] as GameObject;
		(target != null ? target : this.gameObject).SendMessage((string)callback, parameter, SendMessageOptions.DontRequireReceiver);
	}

	private void Dispose()
	{
		this.stopped = true;
		Destroy(this);
	}

	private bool IsOfType(string prefix)
	{
		return (this.type + this.method).StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
	}

	private float Float(string key, float fallback)
	{
		return this.args[key] is float ? (float)this.args[key] : fallback;
	}

	private Vector3 Target(Vector3 current, string key)
	{
		object value = this.args[key];
		Vector3 result = current;
		if (value is Vector3) result = (Vector3)value;
		else if (value is Transform)
		{
			Transform t = (Transform)value;
			result = key == "rotation" ? t.eulerAngles : key == "scale" ? t.localScale : t.position;
		}
		result.x = this.Float("x", result.x);
		result.y = this.Float("y", result.y);
		result.z = this.Float("z", result.z);
		return result;
	}

	private static float DeltaAngle(float current, float target)
	{
		float delta = (target - current) % 360f;
		if (delta > 180f) delta -= 360f;
		if (delta < -180f) delta += 360f;
		return delta;
	}

	private static object LerpValue(object a, object b, float e)
	{
		if (a is float && b is float) return (float)a + ((float)b - (float)a) * e;
		if (a is Vector3 && b is Vector3) return (Vector3)a + ((Vector3)b - (Vector3)a) * e;
		if (a is Vector2 && b is Vector2) return (Vector2)a + ((Vector2)b - (Vector2)a) * e;
		if (a is Color && b is Color)
		{
			Color c = (Color)a, d = (Color)b;
			return new Color(c.r + (d.r - c.r) * e, c.g + (d.g - c.g) * e, c.b + (d.b - c.b) * e, c.a + (d.a - c.a) * e);
		}
		// Other types, Rect among them, jump from a to b only at the end, while iTween also tweens
		// Rect values.
		return e < 1f ? a : b;
	}

	// A Catmull-Rom curve through the points, the percent spread evenly over its segments.
	private static Vector3 PathPoint(Vector3[] points, float percent)
	{
		int last = points.Length - 1;
		if (last < 1) return points[0];
		float f = Mathf.Clamp01(percent) * last;
		int i = Mathf.Min((int)f, last - 1);
		float u = f - i;
		Vector3 p0 = i > 0 ? points[i - 1] : points[0] * 2f - points[1];
		Vector3 p1 = points[i], p2 = points[i + 1];
		Vector3 p3 = i + 2 <= last ? points[i + 2] : p2 * 2f - p1;
		return 0.5f * (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u) + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u));
	}

	private static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInBounce: return 1f - Bounce(1f - t);
			case EaseType.easeOutBounce: return Bounce(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? (1f - Bounce(1f - 2f * t)) * 0.5f : (1f + Bounce(2f * t - 1f)) * 0.5f;
			case EaseType.easeOutBack: return 1f + (t - 1f) * (t - 1f) * (2.70158f * (t - 1f) + 1.70158f);
			case EaseType.easeOutElastic: return t <= 0f || t >= 1f ? t : Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
			default: return t;
		}
	}

	private static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
