// The start, standing in for the Unity player: the user's touches, typed as commands.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public static class Commands
{
	[DllImport("__Internal")]
	static extern int UnityStub_Answer(string kind, string text);

	/// <summary>
	/// Runs one command line and then one frame. Returns the text the command prints ("" if none),
	/// or null for quit (no frame then).
	/// </summary>
	public static string Execute(string line)
	{
		line = (line ?? "").Trim();
		if (line.Length == 0) return "";
		int space = line.IndexOf(' ');
		string verb = space < 0 ? line : line.Substring(0, space);
		string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
		if (verb == "quit") return null;

		string output;
		try
		{
			output = Run(verb, rest);
		}
		catch (Exception e)
		{
			// As in Unity, an exception in a script is logged and the player goes on.
			Debug.LogException(e);
			output = "";
		}
		PlayerLoop.Frame();
		return output;
	}

	static string Run(string verb, string rest)
	{
		switch (verb)
		{
		case "click": return Touch(rest, go => go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver));
		case "press": return Touch(rest, go => go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver));
		case "release": return Touch(rest, go => go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver));
		case "drag": return Drag(rest);
		case "type": return Type(rest);
		case "check": return Check(rest);
		case "yes":
		case "no":
		case "web":
			return UnityStub_Answer(verb, rest) == 1 ? "" : "nothing to answer";
		case "shake": return Shake();
		case "wait": return Wait(rest);
		case "show": return Show();
		default: return "unknown command " + verb;
		}
	}

	/// <summary>The active object of that name, or null.</summary>
	public static GameObject Active(string name)
	{
		if (name.Length == 0) return null;
		// NAME#k: the k-th active object of that name; A/B: a B inside an active A (same-named list rows).
		int k = 1, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k)) name = name.Substring(0, hash);
		else k = 1;
		if (hash < 0 && name.IndexOf('/') < 0)
			// As in Unity, Find sees only active objects.
			return GameObject.Find(name);
		string[] path = name.Split('/');
		foreach (GameObject go in PlayerLoop.ActiveObjects())
		{
			if (go.name != path[path.Length - 1]) continue;
			Transform t = go.transform.parent;
			int i = path.Length - 2;
			for (; i >= 0 && t != null; t = t.parent)
				if (t.name == path[i]) i--;
			if (i < 0 && --k == 0) return go;
		}
		return null;
	}

	/// <summary>NGUI sends the touch to the object under the finger; a disabled button gets none.</summary>
	static string Touch(string name, Action<GameObject> send)
	{
		GameObject go = Active(name);
		if (go == null) return "no active object " + name;
		if (UIButton.IsSwitchedOff(go)) return name + " is disabled";
		send(go);
		return "";
	}

	/// <summary>drag NAME DY: touch at the screen's middle, move DY pixels up (screen y grows upward), let go.</summary>
	static string Drag(string rest)
	{
		int last = rest.LastIndexOf(' ');
		float dy;
		if (last < 0 || !float.TryParse(rest.Substring(last + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
			return "usage: drag NAME DY";
		string name = rest.Substring(0, last).Trim();
		GameObject go = Active(name);
		if (go == null) return "no active object " + name;
		if (UIButton.IsSwitchedOff(go)) return name + " is disabled";
		Vector3 point = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		Input.mousePosition = point;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		point.y += dy;
		Input.mousePosition = point;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		return "";
	}

	/// <summary>type NAME TEXT: NAME is the shortest leading part of the line that is an active object (names may hold spaces).</summary>
	static string Type(string rest)
	{
		for (int end = rest.IndexOf(' '); ; end = rest.IndexOf(' ', end + 1))
		{
			string name = end < 0 ? rest : rest.Substring(0, end);
			GameObject go = Active(name);
			if (go != null)
			{
				UIInput input = go.GetComponent<UIInput>();
				if (input == null) return name + " has no UIInput";
				input.text = end < 0 ? "" : rest.Substring(end + 1);
				return "";
			}
			if (end < 0) break;
		}
		int first = rest.IndexOf(' ');
		return "no active object " + (first < 0 ? rest : rest.Substring(0, first));
	}

	static string Check(string rest)
	{
		int last = rest.LastIndexOf(' ');
		string state = last < 0 ? "" : rest.Substring(last + 1);
		if (state != "on" && state != "off") return "usage: check NAME on|off";
		string name = rest.Substring(0, last).Trim();
		GameObject go = Active(name);
		if (go == null) return "no active object " + name;
		UICheckbox checkbox = go.GetComponent<UICheckbox>();
		if (checkbox == null) return name + " has no UICheckbox";
		checkbox.isChecked = state == "on";
		return "";
	}

	/// <summary>One jolt: the acceleration is off by (3,3,3) for one frame, then back.</summary>
	static string Shake()
	{
		Vector3 rest = Input.acceleration;
		Input.acceleration = rest + new Vector3(3, 3, 3);
		try
		{
			PlayerLoop.Frame();
		}
		finally
		{
			Input.acceleration = rest;
		}
		return "";
	}

	static string Wait(string rest)
	{
		float seconds;
		if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
			return "usage: wait SECONDS";
		PlayerLoop.Run(seconds);
		return "";
	}

	/// <summary>One line per active object, indented two spaces per depth, with what it shows.</summary>
	static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject go in PlayerLoop.ActiveObjects())
		{
			if (sb.Length > 0) sb.Append('\n');
			sb.Append(' ', 2 * PlayerLoop.Depth(go)).Append(go.name);
			UILabel label = go.GetComponent<UILabel>();
			if (label != null) sb.Append(" label \"").Append(Escape(label.text)).Append('"');
			UIInput input = go.GetComponent<UIInput>();
			if (input != null) sb.Append(" input \"").Append(Escape(input.text)).Append('"');
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null)
			{
				sb.Append(" sprite");
				if (!string.IsNullOrEmpty(sprite.spriteName)) sb.Append(' ').Append(sprite.spriteName);
			}
			UICheckbox checkbox = go.GetComponent<UICheckbox>();
			if (checkbox != null) sb.Append(checkbox.isChecked ? " checkbox on" : " checkbox off");
			if (UIButton.IsSwitchedOff(go)) sb.Append(" disabled");
		}
		return sb.ToString();
	}

	/// <summary>Keeps a multi-line text on its object's line.</summary>
	static string Escape(string text)
	{
		return (text ?? "").Replace("\r", "").Replace("\n", "\\n");
	}
}
