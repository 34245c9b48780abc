// The start: does the engine's part of running the game. It builds the scene named on the command line,
// loads it and runs frames; in the game it reads a player's commands from standard input. It also holds
// the stand-in for the Android activity and its video ads (activity).
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Text;

public static class Program {
	const int framesAfterCommand = 120;

	public static int Main(string[] args) {
		string sceneName = args.Length > 0 ? args[0] : "game";
		if (sceneName == "encrypt") {
			Scenes.buildEncrypt(args.Length > 1 ? int.Parse(args[1]) : 2, args.Length > 2 ? int.Parse(args[2]) : 1);
			Engine.loadScene();
			Engine.runFrames(1);
			return 0;
		}
		if (sceneName == "timing") {
			SolutionTimeCounter counter = Scenes.buildTiming(args.Length > 1 ? int.Parse(args[1]) : 1, args.Length > 2 ? int.Parse(args[2]) : 4);
			Engine.loadScene();
			while (counter.gameObject.activeInHierarchy && Engine.rootObjects.Contains(counter.gameObject)) {
				Engine.frame();
			}
			Console.WriteLine("timeData.txt: " + Application.persistentDataPath + "/timeData.txt");
			return 0;
		}
		string updateUrl = Environment.GetEnvironmentVariable("UPDATE_URL") ?? "http://127.0.0.1:8765";
		AndroidJavaObject.activityHandler = activity;
		Scenes.buildGame(updateUrl);
		Engine.loadScene();
		Engine.runFrames(framesAfterCommand);
		Console.WriteLine("save: " + Application.persistentDataPath + "; type screen, click NAME [N], toggle NAME, drag X1 Y1 X2 Y2, wait SECONDS");
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				continue;
			}
			Console.WriteLine("> " + line.Trim());
			switch (words[0]) {
			case "screen":
				Console.Write(screen());
				continue;
			case "click":
				if (!EventSystem.click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1)) {
					Console.WriteLine("no button " + words[1]);
				}
				break;
			case "toggle":
				if (!EventSystem.toggle(words[1])) {
					Console.WriteLine("no toggle " + words[1]);
				}
				break;
			case "drag":
				drag(new Vector2(float.Parse(words[1]), float.Parse(words[2])), new Vector2(float.Parse(words[3]), float.Parse(words[4])));
				break;
			case "wait":
				Engine.runSeconds(float.Parse(words[1]));
				continue;
			default:
				Console.WriteLine("unknown command " + words[0]);
				continue;
			}
			Engine.runFrames(framesAfterCommand);
		}
		return 0;
	}

	// the Android activity: logs what it is asked and answers the video calls
	public static void activity(string method) {
		Debug.Log("activity: " + method);
		if (method == "refreshVidioLoad") {
			GameObject.Find("VidioAndroid").SendMessage("videoLoadOver");
		} else if (method == "showVidio") {
			GameObject.Find("Game").SendMessage("vidioShowOver");
			// then loads the next video, as an ad service's activity does
			GameObject.Find("VidioAndroid").SendMessage("videoLoadOver");
		}
	}

	/// <summary>
	/// Presses at world point from, moves to world point to over some frames and lets go.
	/// </summary>
	public static void drag(Vector2 from, Vector2 to) {
		Input.mousePosition = Camera.main.WorldToScreenPoint(from);
		Input.setMouseButton(true);
		Engine.frame();
		for (int i = 1; i <= 10; i++) {
			Input.mousePosition = Camera.main.WorldToScreenPoint(from + (to - from) * (i / 10f));
			Engine.frame();
		}
		Input.setMouseButton(false);
		Engine.frame();
	}

	/// <summary>
	/// The active objects as an indented tree, with what a player would see of each.
	/// </summary>
	public static string screen() {
		StringBuilder builder = new StringBuilder();
		foreach (GameObject root in Engine.rootObjects) {
			describe(root, 0, builder);
		}
		return builder.ToString();
	}

	static void describe(GameObject obj, int depth, StringBuilder builder) {
		if (!obj.activeSelf) {
			return;
		}
		builder.Append(new string(' ', depth * 2)).Append(obj.name);
		foreach (Text text in obj.GetComponents<Text>()) {
			builder.Append(" \"").Append(text.text).Append('"');
		}
		foreach (Image image in obj.GetComponents<Image>()) {
			if (!image.enabled) {
				builder.Append(" (hidden)");
			} else if (image.sprite != null) {
				builder.Append(" [").Append(image.sprite.name).Append(']');
			}
		}
		foreach (SpriteRenderer sprite in obj.GetComponents<SpriteRenderer>()) {
			if (sprite.sprite != null) {
				builder.Append(" [").Append(sprite.sprite.name).Append(']');
			}
			builder.Append(" at ").Append(obj.transform.position);
		}
		foreach (Button button in obj.GetComponents<Button>()) {
			builder.Append(button.enabled ? " (button)" : " (button, disabled)");
		}
		foreach (Toggle toggle in obj.GetComponents<Toggle>()) {
			builder.Append(toggle.isOn ? " (toggle on" : " (toggle off").Append(toggle.enabled ? ")" : ", disabled)");
		}
		foreach (Animation animation in obj.GetComponents<Animation>()) {
			if (!string.IsNullOrEmpty(animation.playing)) {
				builder.Append(" playing ").Append(animation.playing);
			}
		}
		foreach (AudioSource source in obj.GetComponents<AudioSource>()) {
			if (source.clip != null && source.isPlaying) {
				builder.Append(" ♪ ").Append(source.clip.name).Append(source.mute ? " (muted)" : "");
			}
		}
		builder.Append('\n');
		for (int i = 0; i < obj.transform.childCount; i++) {
			describe(obj.transform.GetChild(i).gameObject, depth + 1, builder);
		}
	}
}
