// Stands in for iTween, the tweening library the game drives its screen motion with. Written from
// the game's calls: each tween is an iTween component on the tweened object that the engine's
// frame loop updates; it waits its delay, moves its value over simulated time (time or speed,
// easing, islocal, looptype) and calls onstart/onupdate/oncomplete, by SendMessage to the named
// target (default the tweened object) with the given params, or directly when a delegate is given.
// Like any component it rests while its object is inactive. The frame loop counts a running tween
// as work still due, but not a looping one once begun, nor one its own completion starts again. A
// later tween of the same kind on the same object takes over from an earlier running one; value
// tweens run side by side.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public partial class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutQuart,
		easeInBack,
		easeOutBack,
		easeOutElastic,
		linear,
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong,
	}

	const float DefaultTime = 1f;
	const EaseType DefaultEase = EaseType.easeOutExpo;

	static readonly List<iTween> tweens = new List<iTween>();

	public string id = "";
	public string _name;
	public string type;
	public string method;
	public bool isRunning;

	Hashtable args;
	float time;
	float delay;
	float waited;
	float elapsed;
	bool reverse;
	bool begun;
	bool disposed;
	// Started again by its own completion (the same name on the same object): a loop kept by the
	// game, such as a mark that bounces for ever. Like a looping tween it is not waited out.
	bool repeating;
	static GameObject s_CompletingObject;
	static string s_CompletingName;
	bool isLocal;
	bool ignoreTimeScale;
	EaseType easeType;
	LoopType loopType;

	// Values captured when the tween begins.
	object fromValue;
	object toValue;
	Vector3[] pathNodes;

	// ---------------------------------------------------------------------------------------------
	// Arguments

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	static Hashtable Clean(Hashtable args)
	{
		// Keys are read without regard to case ("easeType", "isLocal" work like the lower-case ones).
		Hashtable clean = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			string key = entry.Key as string;
			clean[key != null ? key.ToLowerInvariant() : entry.Key] = entry.Value;
		}
		return clean;
	}

	static float Float(object value, float fallback)
	{
		if (value == null)
		{
			return fallback;
		}
		try
		{
			return Convert.ToSingle(value);
		}
		catch (Exception)
		{
			return fallback;
		}
	}

	float ArgFloat(string key, float fallback)
	{
		return args.Contains(key) ? Float(args[key], fallback) : fallback;
	}

	bool ArgBool(string key, bool fallback)
	{
		return args.Contains(key) && args[key] is bool ? (bool)args[key] : fallback;
	}

	static EaseType ParseEase(object value)
	{
		if (value is EaseType)
		{
			return (EaseType)value;
		}
		string text = value as string;
		if (text != null)
		{
			try
			{
				return (EaseType)Enum.Parse(typeof(EaseType), text, true);
			}
			catch (ArgumentException)
			{
			}
		}
		if (value != null)
		{
			Debug.LogWarning("iTween: easetype " + value + " is not an ease type; using " + DefaultEase);
		}
		return DefaultEase;
	}

	static LoopType ParseLoop(object value)
	{
		if (value is LoopType)
		{
			return (LoopType)value;
		}
		string text = value as string;
		if (text != null)
		{
			try
			{
				return (LoopType)Enum.Parse(typeof(LoopType), text, true);
			}
			catch (ArgumentException)
			{
			}
		}
		return LoopType.none;
	}

	// ---------------------------------------------------------------------------------------------
	// Starting tweens

	static iTween Launch(GameObject target, Hashtable args, string type, string method)
	{
		if (target == null)
		{
			return null;
		}
		iTween tween = target.AddComponent<iTween>();
		tween.Setup(args, type, method);
		return tween;
	}

	void Setup(Hashtable rawArgs, string tweenType, string tweenMethod)
	{
		args = rawArgs;
		type = tweenType;
		method = tweenMethod;
		id = args.Contains("id") ? Convert.ToString(args["id"]) : "";
		_name = args.Contains("name") ? Convert.ToString(args["name"]) : null;
		delay = ArgFloat("delay", 0f);
		time = ArgFloat("time", DefaultTime);
		isLocal = ArgBool("islocal", false);
		ignoreTimeScale = ArgBool("ignoretimescale", false);
		easeType = args.Contains("easetype") ? ParseEase(args["easetype"]) : DefaultEase;
		loopType = args.Contains("looptype") ? ParseLoop(args["looptype"]) : LoopType.none;
		repeating = _name != null && _name == s_CompletingName && gameObject == s_CompletingObject;
		tweens.Add(this);
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Clean(args), "move", "to");
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	public static void MoveFrom(GameObject target, Hashtable args)
	{
		// The object jumps to the given place now and tweens back to where it stood.
		args = Clean(args);
		bool local = args.Contains("islocal") && args["islocal"] is bool && (bool)args["islocal"];
		Transform t = target.transform;
		Vector3 current = local ? t.localPosition : t.position;
		Vector3 from = TargetVector(args, "position", current, local, false);
		if (local)
		{
			t.localPosition = from;
		}
		else
		{
			t.position = from;
		}
		args["position"] = current;
		args.Remove("x");
		args.Remove("y");
		args.Remove("z");
		Launch(target, args, "move", "from");
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, Clean(args), "move", "by");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, Clean(args), "scale", "to");
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		args = Clean(args);
		Transform t = target.transform;
		Vector3 current = t.localScale;
		t.localScale = TargetVector(args, "scale", current, true, true);
		args["scale"] = current;
		args.Remove("x");
		args.Remove("y");
		args.Remove("z");
		Launch(target, args, "scale", "from");
	}

	public static void ScaleFrom(GameObject target, Vector3 scale, float time)
	{
		ScaleFrom(target, Hash("scale", scale, "time", time));
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, Clean(args), "rotate", "to");
	}

	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, Clean(args), "rotate", "by");
	}

	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Launch(target, Clean(args), "rotate", "add");
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, Clean(args), "value", "to");
	}

	public static void PunchScale(GameObject target, Hashtable args)
	{
		Launch(target, Clean(args), "punch", "scale");
	}

	// ---------------------------------------------------------------------------------------------
	// Stopping tweens

	/// <summary>Stops every tween.</summary>
	public static void Stop()
	{
		foreach (iTween tween in tweens.ToArray())
		{
			tween.Dispose();
		}
	}

	/// <summary>Stops every tween whose kind (type and method, as "moveto") starts with the given text.</summary>
	public static void Stop(string type)
	{
		foreach (iTween tween in tweens.ToArray())
		{
			if (tween.IsOfType(type))
			{
				tween.Dispose();
			}
		}
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in On(target))
		{
			tween.Dispose();
		}
	}

	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in On(target))
		{
			if (tween.IsOfType(type))
			{
				tween.Dispose();
			}
		}
	}

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in On(target))
		{
			if (tween._name == name)
			{
				tween.Dispose();
			}
		}
	}

	/// <summary>
	/// Ends at once the tweens of that name on the object: each takes its end value and calls its
	/// oncomplete. Tweens that those callbacks start are left running.
	/// </summary>
	public static void StopAndCompleteByName(GameObject target, string name)
	{
		foreach (iTween tween in On(target))
		{
			if (tween._name == name && !tween.disposed)
			{
				tween.Complete();
			}
		}
	}

	public static bool IsRunningByName(GameObject target, string name)
	{
		foreach (iTween tween in On(target))
		{
			if (tween._name == name)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Forgets the tweens whose object has been destroyed.</summary>
	public static void ClearInvalidTweeens()
	{
		tweens.RemoveAll(t => t == null || t.gameObject == null);
	}

	static List<iTween> On(GameObject target)
	{
		List<iTween> list = new List<iTween>();
		if (target == null)
		{
			return list;
		}
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween != null && !tween.disposed)
			{
				list.Add(tween);
			}
		}
		return list;
	}

	bool IsOfType(string kind)
	{
		return kind != null && (type + method).StartsWith(kind, StringComparison.OrdinalIgnoreCase);
	}

	void Dispose()
	{
		if (disposed)
		{
			return;
		}
		disposed = true;
		isRunning = false;
		tweens.Remove(this);
		Destroy(this);
	}

	void OnDestroy()
	{
		disposed = true;
		isRunning = false;
		tweens.Remove(this);
	}

	// ---------------------------------------------------------------------------------------------
	// Running

	void Start()
	{
		if (args == null)
		{
			// Added by other means than a tween call: there is nothing to run.
			Dispose();
			return;
		}
		if (!disposed && !begun && delay <= 0f)
		{
			Begin();
		}
		Hold();
	}

	void OnEnable()
	{
		// Set up and active again after a rest.
		if (args != null)
		{
			Hold();
		}
	}

	void OnDisable()
	{
		holding = false;
	}

	bool holding;

	void Hold()
	{
		if (!holding && !disposed && !repeating)
		{
			holding = true;
			StartCoroutine(HoldUntilDone());
		}
	}

	/// <summary>
	/// Waits out the tween, so that the frame loop counts it as work still due like any other wait
	/// (a looping tween only until it begins). The tween itself moves in Update.
	/// </summary>
	IEnumerator HoldUntilDone()
	{
		while (holding && !disposed && (!begun || loopType == LoopType.none))
		{
			float left = begun ? time - elapsed : Mathf.Max(delay - waited, 0f) + time;
			yield return new WaitForSeconds(Mathf.Max(left, 0f));
		}
		holding = false;
	}

	void Update()
	{
		if (disposed || args == null)
		{
			return;
		}
		float dt = DeltaTime();
		if (!begun)
		{
			waited += dt;
			if (waited >= delay)
			{
				Begin();
			}
			return;
		}
		elapsed += dt;
		if (elapsed < time)
		{
			Apply(elapsed / time);
			Callback("onupdate");
			return;
		}
		if (loopType == LoopType.none)
		{
			Complete();
			return;
		}
		// End of one cycle: a loop starts again from the start, a ping-pong turns around.
		Apply(1f);
		Callback("onupdate");
		elapsed = time > 0f ? elapsed % time : 0f;
		if (loopType == LoopType.pingPong)
		{
			reverse = !reverse;
		}
		Callback("oncomplete");
	}

	float DeltaTime()
	{
		return ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
	}

	void Begin()
	{
		begun = true;
		isRunning = true;
		// A running tween of the same kind on this object gives way to this one.
		if (type != "value")
		{
			foreach (iTween other in On(gameObject))
			{
				if (other != this && other.begun && other.type == type)
				{
					other.Dispose();
				}
			}
		}
		Capture();
		if (args.Contains("speed"))
		{
			float speed = ArgFloat("speed", 0f);
			time = speed > 0f ? Distance() / speed : 0f;
		}
		Callback("onstart");
	}

	/// <summary>Takes the end value, calls onupdate and oncomplete, and removes the tween.</summary>
	void Complete()
	{
		if (!begun)
		{
			Begin();
			if (disposed)
			{
				return;
			}
		}
		reverse = false;
		Apply(1f);
		Callback("onupdate");
		Dispose();
		GameObject completingObject = s_CompletingObject;
		string completingName = s_CompletingName;
		s_CompletingObject = gameObject;
		s_CompletingName = _name;
		try
		{
			Callback("oncomplete");
		}
		finally
		{
			s_CompletingObject = completingObject;
			s_CompletingName = completingName;
		}
	}

	// ---------------------------------------------------------------------------------------------
	// Values

	static Vector3 TargetVector(Hashtable args, string key, Vector3 current, bool local, bool scale)
	{
		Vector3 result = current;
		object value = args[key];
		if (value is Vector3)
		{
			result = (Vector3)value;
		}
		else if (value is Vector2)
		{
			result = (Vector2)value;
		}
		else if (value is Transform)
		{
			Transform t = (Transform)value;
			result = scale ? t.localScale : (local ? t.localPosition : t.position);
		}
		if (args.Contains("x"))
		{
			result.x = Float(args["x"], result.x);
		}
		if (args.Contains("y"))
		{
			result.y = Float(args["y"], result.y);
		}
		if (args.Contains("z"))
		{
			result.z = Float(args["z"], result.z);
		}
		return result;
	}

	Vector3 Amount()
	{
		Vector3 amount = args["amount"] is Vector3 ? (Vector3)args["amount"] : Vector3.zero;
		amount.x = ArgFloat("x", amount.x);
		amount.y = ArgFloat("y", amount.y);
		amount.z = ArgFloat("z", amount.z);
		return amount;
	}

	Vector3 Position
	{
		get { return isLocal ? transform.localPosition : transform.position; }
		set
		{
			if (isLocal)
			{
				transform.localPosition = value;
			}
			else
			{
				transform.position = value;
			}
		}
	}

	Vector3 Euler
	{
		get { return isLocal ? transform.localEulerAngles : transform.eulerAngles; }
		set
		{
			if (isLocal)
			{
				transform.localEulerAngles = value;
			}
			else
			{
				transform.eulerAngles = value;
			}
		}
	}

	partial void CaptureColors();

	partial void ApplyColors(float e);

	void Capture()
	{
		switch (type)
		{
		case "move":
			fromValue = Position;
			if (method == "by")
			{
				toValue = (Vector3)fromValue + Amount();
			}
			else if (args["path"] is Vector3[])
			{
				List<Vector3> nodes = new List<Vector3>((Vector3[])args["path"]);
				if (ArgBool("movetopath", true))
				{
					nodes.Insert(0, (Vector3)fromValue);
				}
				pathNodes = nodes.ToArray();
			}
			else
			{
				toValue = TargetVector(args, "position", (Vector3)fromValue, isLocal, false);
			}
			break;
		case "scale":
			fromValue = transform.localScale;
			toValue = TargetVector(args, "scale", transform.localScale, true, true);
			break;
		case "punch":
			fromValue = transform.localScale;
			toValue = Amount();
			break;
		case "rotate":
			fromValue = Euler;
			if (method == "to")
			{
				Vector3 to = TargetVector(args, "rotation", Euler, isLocal, false);
				if (args["rotation"] is Transform)
				{
					to = ((Transform)args["rotation"]).eulerAngles;
				}
				// Turn the short way round.
				Vector3 from = (Vector3)fromValue;
				toValue = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
			}
			else
			{
				toValue = (Vector3)fromValue + (method == "by" ? Amount() * 360f : Amount());
			}
			break;
		case "color":
			CaptureColors();
			break;
		case "value":
			fromValue = args["from"];
			toValue = args["to"];
			if (IsNumber(fromValue) || IsNumber(toValue))
			{
				fromValue = Float(fromValue, 0f);
				toValue = Float(toValue, 0f);
			}
			break;
		}
	}

	static bool IsNumber(object value)
	{
		return value is int || value is float || value is double || value is long || value is short || value is byte || value is decimal;
	}

	float Distance()
	{
		if (pathNodes != null)
		{
			float length = 0f;
			for (int i = 1; i < pathNodes.Length; i++)
			{
				length += Vector3.Distance(pathNodes[i - 1], pathNodes[i]);
			}
			return length;
		}
		if (fromValue is Vector3 && toValue is Vector3)
		{
			return Vector3.Distance((Vector3)fromValue, (Vector3)toValue);
		}
		if (fromValue is float && toValue is float)
		{
			return Mathf.Abs((float)toValue - (float)fromValue);
		}
		return 0f;
	}

	object current;

	void Apply(float percent)
	{
		float p = reverse ? 1f - percent : percent;
		float e = Ease(easeType, p);
		switch (type)
		{
		case "move":
			Position = pathNodes != null ? OnPath(pathNodes, e) : Vector3.LerpUnclamped((Vector3)fromValue, (Vector3)toValue, e);
			break;
		case "scale":
			transform.localScale = Vector3.LerpUnclamped((Vector3)fromValue, (Vector3)toValue, e);
			break;
		case "punch":
			// A swing out by the amount that dies away and ends back at the start.
			float swing = p >= 1f ? 0f : Mathf.Sin(p * Mathf.PI * 3f) * (1f - p);
			transform.localScale = (Vector3)fromValue + (Vector3)toValue * swing;
			break;
		case "rotate":
			Euler = Vector3.LerpUnclamped((Vector3)fromValue, (Vector3)toValue, e);
			break;
		case "color":
			ApplyColors(e);
			break;
		case "value":
			current = LerpValue(fromValue, toValue, e);
			break;
		}
	}

	static Color LerpColor(Color a, Color b, float t)
	{
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}

	static object LerpValue(object from, object to, float t)
	{
		if (from is float)
		{
			float a = (float)from;
			return a + ((float)to - a) * t;
		}
		if (from is Vector2)
		{
			Vector2 a = (Vector2)from;
			Vector2 b = (Vector2)to;
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}
		if (from is Vector3)
		{
			return Vector3.LerpUnclamped((Vector3)from, (Vector3)to, t);
		}
		if (from is Color)
		{
			return LerpColor((Color)from, (Color)to, t);
		}
		return to;
	}

	static Vector3 OnPath(Vector3[] nodes, float t)
	{
		// Each leg of the path takes an equal share of the tween.
		if (nodes.Length == 1)
		{
			return nodes[0];
		}
		int legs = nodes.Length - 1;
		float at = Mathf.Clamp01(t) * legs;
		int leg = Mathf.Min((int)at, legs - 1);
		return Vector3.LerpUnclamped(nodes[leg], nodes[leg + 1], at - leg);
	}

	static float Ease(EaseType ease, float t)
	{
		const float back = 1.70158f;
		switch (ease)
		{
		case EaseType.linear:
			return t;
		case EaseType.easeInQuad:
			return t * t;
		case EaseType.easeOutQuad:
			return 1f - (1f - t) * (1f - t);
		case EaseType.easeInOutQuad:
			return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		case EaseType.easeInSine:
			return 1f - Mathf.Cos(t * Mathf.PI / 2f);
		case EaseType.easeOutSine:
			return Mathf.Sin(t * Mathf.PI / 2f);
		case EaseType.easeInOutSine:
			return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
		case EaseType.easeInExpo:
			return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case EaseType.easeOutExpo:
			return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeInOutQuart:
			return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * Mathf.Pow(1f - t, 4f);
		case EaseType.easeInBack:
			return t * t * ((back + 1f) * t - back);
		case EaseType.easeOutBack:
			float u = t - 1f;
			return 1f + u * u * ((back + 1f) * u + back);
		case EaseType.easeOutElastic:
			if (t <= 0f || t >= 1f)
			{
				return t <= 0f ? 0f : 1f;
			}
			return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
		}
		return t;
	}

	// ---------------------------------------------------------------------------------------------
	// Callbacks

	void Callback(string key)
	{
		object callback = args[key];
		if (callback == null)
		{
			return;
		}
		object param = key == "onupdate" && type == "value" ? current : args[key + "params"];
		Delegate action = callback as Delegate;
		if (action != null)
		{
			ParameterInfo[] parameters = action.Method.GetParameters();
			try
			{
				if (parameters.Length == 0)
				{
					action.DynamicInvoke();
				}
				else
				{
					action.DynamicInvoke(ToParameter(param, parameters[0].ParameterType));
				}
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return;
		}
		string message = callback as string;
		if (string.IsNullOrEmpty(message))
		{
			return;
		}
		GameObject target = args[key + "target"] as GameObject;
		if (target == null)
		{
			if (args.Contains(key + "target"))
			{
				return;
			}
			target = gameObject;
		}
		if (param != null)
		{
			target.SendMessage(message, param, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}

	static object ToParameter(object value, Type wanted)
	{
		if (value == null || wanted.IsInstanceOfType(value))
		{
			return value;
		}
		if (IsNumber(value) && wanted.IsPrimitive)
		{
			return Convert.ChangeType(value, wanted);
		}
		return value;
	}
}
