// The start of the game here, usable in-process: does the engine player's part. Start sets the folders,
// starts the stand-in game server, registers the levels (each holds its managers, found by name in the
// game's assembly) and loads Common; Execute runs one typed command (the stand-in for the touch screen
// and the display) and returns what it printed; Stop ends it all.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Internal;

public class GameHost
{
	// The managers each level holds, by class name.
	static readonly Dictionary<string, string[]> SceneManagers = new Dictionary<string, string[]>
	{
		{ "Common", new[] { "GlobalDataManager", "ResourceManager", "NetworkManager", "MessageManager", "SoundManager",
			"GraphicsManager", "TimeManager", "TransitionManager", "NotificationManager", "CachedObjectManager",
			"EffectManager", "CharacterManager", "CameraManager", "PathFindingManager", "CutSceneManager",
			"CharaIconManager", "CoopManager", "ShopReceiver", "NativeReceiver", "UIManager", "SceneManager" } },
		{ "OutGame", new[] { "OutGameManager" } },
		{ "InGame", new[] { "InGameManager", "StageManager" } },
		{ "Town", new[] { "TownManager" } },
		{ "Pvpai", new[] { "PvpManager" } },
		{ "EmptyScene", new[] { "EmptyScene" } },
	};

	// Simulated seconds a command may run before it returns while the game is still busy (GAME_IDLE_CAP).
	public float IdleCap = float.Parse(Setting("GAME_IDLE_CAP", "20"), CultureInfo.InvariantCulture);

	Assembly m_Game;

	public string Root { get; private set; }
	public string ServerUrl { get; private set; }
	public bool Quit { get; private set; }

	// Finds the repository root: the folder holding Game.slnx, from here upwards.
	public static string FindRoot()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "Game.slnx"))) return d.FullName;
		}
		throw new InvalidOperationException("Game.slnx not found above " + Directory.GetCurrentDirectory());
	}

	static string Setting(string name, string fallback)
	{
		string v = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(v) ? fallback : v;
	}

	// Starts afresh: a new world, the server, the levels, then Common, run until the game is idle.
	// Null folders come from GAME_DATA_DIR / GAME_SERVER_DATA, else <root>/data and <root>/stubs/GameServer/data.
	public void Start(string dataFolder = null, string serverDataFolder = null)
	{
		Root = FindRoot();
		Engine.Reset();
		Engine.DataFolder = dataFolder ?? Setting("GAME_DATA_DIR", Path.Combine(Root, "data"));
		Engine.ResourcesFolder = Path.Combine(Root, "src", "Assets", "Resources");
		Directory.CreateDirectory(Engine.DataFolder);
		m_Game = Assembly.Load("Game");
		Quit = false;

		ServerUrl = GameServer.StubServer.Start(serverDataFolder ?? Setting("GAME_SERVER_DATA", Path.Combine(Root, "stubs", "GameServer", "data")));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", ServerUrl);

		foreach (string scene in SceneNames())
		{
			string name = scene;
			Engine.RegisterScene(name, delegate
			{
				GameObject root = Engine.BuildScene(name, Managers(name));
				root.tag = "SceneObject";
			});
		}
		Engine.LoadScene("Common");
		Engine.RunUntilIdle(IdleCap);
	}

	public void Stop()
	{
		PlayerPrefs.Save();
		Engine.Reset();
		GameServer.StubServer.Stop();
		ServerUrl = null;
	}

	IEnumerable<string> SceneNames()
	{
		Type scene = m_Game.GetType("SceneManager+Scene", false);
		if (scene == null) return SceneManagers.Keys;
		return Enum.GetNames(scene).Where(n => n != "Max");
	}

	Type[] Managers(string scene)
	{
		string[] names;
		if (!SceneManagers.TryGetValue(scene, out names)) return new Type[0];
		return names.Select(n => m_Game.GetType(n, true)).ToArray();
	}

	// Runs one command line and returns what it printed.
	public string Execute(string commandLine)
	{
		StringBuilder output = new StringBuilder();
		List<string> args = Tokens(commandLine);
		if (args.Count == 0) return "";
		string command = args[0];
		args.RemoveAt(0);
		try
		{
			switch (command)
			{
				case "screen": Screen(output); break;
				case "tap": Tap(args, output); break;
				case "call": Call(args, output); break;
				case "touch": Touch(args, output); break;
				case "drag": Drag(args, output); break;
				case "input": Input(args, output); break;
				case "wait": Engine.RunFor(Number(args, 0)); break;
				case "quit": Application.Quit(); Quit = true; return "";
				default: output.AppendLine("unknown command: " + command); return output.ToString();
			}
		}
		catch (HostError e)
		{
			output.AppendLine(e.Message);
			return output.ToString();
		}
		Engine.RunUntilIdle(IdleCap);
		if (Engine.QuitRequested) Quit = true;
		return output.ToString();
	}

	sealed class HostError : Exception
	{
		public HostError(string message) : base(message) { }
	}

	static List<string> Tokens(string line)
	{
		List<string> tokens = new List<string>();
		StringBuilder current = null;
		bool quoted = false;
		foreach (char c in line.Trim())
		{
			if (c == '"') { quoted = !quoted; if (current == null) current = new StringBuilder(); continue; }
			if (char.IsWhiteSpace(c) && !quoted)
			{
				if (current != null) tokens.Add(current.ToString());
				current = null;
				continue;
			}
			if (current == null) current = new StringBuilder();
			current.Append(c);
		}
		if (current != null) tokens.Add(current.ToString());
		return tokens;
	}

	static float Number(List<string> args, int index, float fallback = float.NaN)
	{
		float v;
		if (index < args.Count && float.TryParse(args[index], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
		if (!float.IsNaN(fallback)) return fallback;
		throw new HostError("expected a number");
	}

	// The live object at a path ("A/B/C"): the first part names any live object, the rest its descendants.
	// "Name#2" is the second of that name (in the order the screen lists them), as list items share a name.
	public static GameObject FindObject(string path)
	{
		string[] parts = path.Split('/');
		string first;
		int nth = Nth(parts[0], out first);
		foreach (GameObject go in Engine.RootObjects().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject))
		{
			if (go.name != first) continue;
			Transform t = go.transform;
			for (int i = 1; i < parts.Length && t != null; i++)
			{
				string name;
				int n = Nth(parts[i], out name);
				Transform next = null;
				foreach (Transform c in t)
					if (c.name == name && c.gameObject.activeInHierarchy && --n == 0) { next = c; break; }
				t = next;
			}
			if (t != null && --nth == 0) return t.gameObject;
		}
		return null;
	}

	static int Nth(string part, out string name)
	{
		int hash = part.LastIndexOf('#'), n;
		if (hash > 0 && int.TryParse(part.Substring(hash + 1), out n) && n > 0)
		{
			name = part.Substring(0, hash);
			return n;
		}
		name = part;
		return 1;
	}

	// Splits the arguments into an object path (which may hold spaces) and `rest` more arguments:
	// the longest leading run of words that names a live object.
	static GameObject TakeObject(List<string> args, int minRest, out List<string> rest)
	{
		for (int n = args.Count - minRest; n >= 1; n--)
		{
			GameObject go = FindObject(string.Join(" ", args.Take(n)));
			if (go != null)
			{
				rest = args.Skip(n).ToList();
				return go;
			}
		}
		throw new HostError("no object: " + string.Join(" ", args.Take(Math.Max(1, args.Count - minRest))));
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static bool IsUiRoot(GameObject go)
	{
		foreach (Component c in go.GetComponents<Component>())
			for (Type t = c.GetType(); t != null; t = t.BaseType)
				if (t.Name == "UIRoot" || t.Name == "UICamera" || t.Name == "UIPanel") return true;
		return false;
	}

	// The live objects under the UI (each top UI object with its path, then its subtree indented), with
	// the text, sprite name and value of the components that have them.
	void Screen(StringBuilder output)
	{
		List<GameObject> roots = new List<GameObject>();
		foreach (GameObject root in Engine.RootObjects())
			CollectUiRoots(root.transform, roots);
		if (roots.Count == 0) output.AppendLine("(no UI)");
		foreach (GameObject ui in roots)
		{
			output.AppendLine(PathOf(ui.transform));
			Print(ui.transform, 1, output);
		}
	}

	static void CollectUiRoots(Transform t, List<GameObject> roots)
	{
		if (!t.gameObject.activeInHierarchy) return;
		if (IsUiRoot(t.gameObject)) { roots.Add(t.gameObject); return; }
		foreach (Transform c in t) CollectUiRoots(c, roots);
	}

	static void Print(Transform t, int depth, StringBuilder output)
	{
		foreach (Transform c in t)
		{
			if (!c.gameObject.activeSelf) continue;
			output.Append(new string(' ', depth * 2)).Append(c.name).Append(State(c.gameObject)).AppendLine();
			Print(c, depth + 1, output);
		}
	}

	static string State(GameObject go)
	{
		StringBuilder sb = new StringBuilder();
		foreach (Component c in go.GetComponents<Component>())
		{
			foreach (string name in new[] { "text", "spriteName", "value" })
			{
				PropertyInfo p = c.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
				if (p == null || p.GetIndexParameters().Length > 0 || !p.CanRead || c.GetType().Namespace == "UnityEngine") continue;
				object v;
				try { v = p.GetValue(c); }
				catch (TargetInvocationException) { continue; }
				sb.Append("  ").Append(c.GetType().Name).Append('.').Append(name).Append('=');
				sb.Append(v is string ? "\"" + v + "\"" : Convert.ToString(v, CultureInfo.InvariantCulture));
			}
		}
		return sb.ToString();
	}

	// A touch on the object: NGUI's OnClick to its scripts. NGUI finds what is touched by its collider,
	// so an object whose collider is off gets no click (nor does an inactive one, which is not found).
	void Tap(List<string> args, StringBuilder output)
	{
		List<string> rest;
		GameObject go = TakeObject(args, 0, out rest);
		Collider[] colliders = go.GetComponents<Collider>();
		if (colliders.Length > 0 && !colliders.Any(c => c.enabled)) throw new HostError("no click: the collider of " + PathOf(go.transform) + " is off");
		// As NGUI's touch: the press, its release, then the click, in one frame.
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	// A handler on a script of the object, as an EventDelegate or UIButtonMessage bound in a prefab calls it.
	void Call(List<string> args, StringBuilder output)
	{
		List<string> rest;
		GameObject go = TakeObject(args, 1, out rest);
		string method = rest[0];
		string arg = rest.Count > 1 ? string.Join(" ", rest.Skip(1)) : null;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			MethodInfo m = FindHandler(mb.GetType(), method, arg != null);
			if (m == null) continue;
			object[] values = null;
			GameObject blank = null;
			if (m.GetParameters().Length == 1)
			{
				Type p = m.GetParameters()[0].ParameterType;
				object value;
				if (p == typeof(GameObject))
				{
					GameObject named = arg == null ? null : FindObject(arg);
					if (named == null && arg != null) named = blank = new GameObject(arg);
					value = named;
				}
				else if (p == typeof(string) || arg == null) value = arg;
				else if (p.IsEnum) value = Enum.Parse(p, arg);
				else value = Convert.ChangeType(arg, p, CultureInfo.InvariantCulture);
				values = new[] { value };
			}
			object result;
			try { result = m.Invoke(mb, values); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
			IEnumerator routine = result as IEnumerator;
			if (routine != null) mb.StartCoroutine(routine);
			else if (m.ReturnType != typeof(void)) output.AppendLine(Convert.ToString(result, CultureInfo.InvariantCulture));
			if (blank != null) UnityEngine.Object.Destroy(blank);
			return;
		}
		throw new HostError("no method " + method + " on " + PathOf(go.transform));
	}

	static MethodInfo FindHandler(Type type, string name, bool withArg)
	{
		// Up the class chain, as the engine's messages find a base class's private handler.
		for (Type t = type; t != null; t = t.BaseType)
		{
			MethodInfo[] all = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
			MethodInfo found = all.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? all.FirstOrDefault();
			if (found != null) return found;
		}
		return null;
	}

	// Presses the screen at a point for a while (a frame if no time is given), then lets go.
	void Touch(List<string> args, StringBuilder output)
	{
		float x = Number(args, 0), y = Number(args, 1), seconds = Number(args, 2, 0f);
		Engine.PointerDown(x, y);
		Engine.RunFor(seconds);
		Engine.PointerUp();
		Engine.Step();
	}

	// Presses at the first point, moves to the second over the time given (half a second if none), lets go.
	void Drag(List<string> args, StringBuilder output)
	{
		float ignored;
		if (args.Count > 0 && !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out ignored))
		{
			DragObject(args);
			return;
		}
		float x1 = Number(args, 0), y1 = Number(args, 1), x2 = Number(args, 2), y2 = Number(args, 3), seconds = Number(args, 4, 0.5f);
		Engine.PointerDown(x1, y1);
		Engine.Step();
		int frames = Math.Max(1, (int)Math.Ceiling(seconds / Engine.FrameStep));
		for (int i = 1; i <= frames; i++)
		{
			float f = (float)i / frames;
			Engine.PointerMove(x1 + (x2 - x1) * f, y1 + (y2 - y1) * f);
			Engine.Step();
		}
		Engine.PointerUp();
		Engine.Step();
	}

	// drag <path> <path>: NGUI's drag of one object onto another. The pointer goes from the first
	// object's point on the screen to the second's (through the camera that draws it) and lets go;
	// the first object is pressed, told the touch left it, then (as the pointer lets go) told of its
	// release, and the second of the drop.
	void DragObject(List<string> args)
	{
		GameObject from = null, to = null;
		for (int n = 1; n < args.Count && to == null; n++)
		{
			from = FindObject(string.Join(" ", args.Take(n)));
			to = from == null ? null : FindObject(string.Join(" ", args.Skip(n)));
		}
		if (from == null || to == null) throw new HostError("no objects: " + string.Join(" ", args));
		Vector3 p1 = ScreenPoint(from), p2 = ScreenPoint(to);
		Engine.PointerDown(p1.x, p1.y);
		from.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		Engine.Step();
		const int frames = 10;
		for (int i = 1; i <= frames; i++)
		{
			// The pointer follows the target, which may still be moving into place.
			p2 = ScreenPoint(to);
			Engine.PointerMove(p1.x + (p2.x - p1.x) * i / frames, p1.y + (p2.y - p1.y) * i / frames);
			Engine.Step();
			if (i == frames / 2) from.SendMessage("OnDragOut", SendMessageOptions.DontRequireReceiver);
		}
		// NGUI's camera tells of the release and the drop in the frame the pointer lets go.
		Engine.PointerUp();
		from.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		to.SendMessage("OnDrop", from, SendMessageOptions.DontRequireReceiver);
		Engine.Step();
	}

	// Where an object is on the screen, through the first enabled camera that draws its layer.
	static Vector3 ScreenPoint(GameObject go)
	{
		Camera cam = Camera.allCameras.FirstOrDefault(c => c.enabled && (c.cullingMask & (1 << go.layer)) != 0 && c.GetComponents<UICamera>().Length > 0)
			?? Camera.allCameras.FirstOrDefault(c => c.enabled && (c.cullingMask & (1 << go.layer)) != 0);
		if (cam == null) throw new HostError("no camera draws " + PathOf(go.transform));
		return cam.WorldToScreenPoint(go.transform.position);
	}

	// Types into the object's UIInput: sets its value, then submits it as NGUI does.
	void Input(List<string> args, StringBuilder output)
	{
		List<string> rest;
		GameObject go = TakeObject(args, 1, out rest);
		Component input = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == "UIInput");
		if (input == null) throw new HostError("no UIInput on " + PathOf(go.transform));
		input.GetType().GetProperty("value").SetValue(input, string.Join(" ", rest));
		MethodInfo submit = input.GetType().GetMethod("Submit", BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
		if (submit != null) submit.Invoke(input, null);
	}
}
