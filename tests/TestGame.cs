using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, on a fresh save, and plays it through the engine's taps and drags.
/// </summary>
static class TestGame {
	public const string noServer = "http://127.0.0.1:9";
	public static List<string> activityCalls = new List<string>();

	public static GameScene start(string updateUrl = noServer) {
		return restart(Path.Combine(Path.GetTempPath(), "blocks-test-" + Guid.NewGuid().ToString("N")), updateUrl);
	}

	// a new run of the game on the save in dataPath
	public static GameScene restart(string dataPath, string updateUrl = noServer) {
		Engine.reset();
		Application.persistentDataPath = dataPath;
		activityCalls.Clear();
		AndroidJavaObject.activityHandler = method => {
			activityCalls.Add(method);
			Program.activity(method);
		};
		GameScene scene = Scenes.buildGame(updateUrl);
		Engine.loadScene();
		Engine.runFrames(10);
		return scene;
	}

	public static void click(string name, int nth = 1) {
		Assert.True(EventSystem.click(name, nth), "no button " + name);
		Engine.runFrames(60);
	}

	public static void toggle(string name) {
		Assert.True(EventSystem.toggle(name), "no toggle " + name);
		Engine.runFrames(10);
	}

	public static bool shown(string name) {
		return GameObject.Find(name) != null;
	}

	public static string text(string name) {
		return GameObject.Find(name).GetComponent<Text>().text;
	}

	// opens the game at the save's level with the tutorial done
	public static GameScene startLevel(int level = 1) {
		GameScene scene = start();
		scene.saveDataManager.myData.isGuideOver = true;
		scene.saveDataManager.myData.curLevel = level;
		click("Start");
		return scene;
	}

	public static List<Move> solve(GameScene scene) {
		PuzzleSolver solver = GameObject.FindObjectOfType<PuzzleSolver>();
		solver.initBlocks(scene.game.curMapDataController.blocks);
		return solver.solveBlocks();
	}

	// drags the move's block by its distance, one world unit a cell
	public static void slide(GameScene scene, Move move) {
		Vector2 from = scene.game.curMapDataController.getBlockWithId(move._blockId).transform.position;
		Vector2 step = move._direction == Direction.left ? new Vector2(-1, 0) : move._direction == Direction.right ? new Vector2(1, 0)
			: move._direction == Direction.up ? new Vector2(0, 1) : new Vector2(0, -1);
		Program.drag(from, from + step * move._distance);
		Engine.runFrames(30);
	}

	// plays the solver's moves to the end and waits for the target to leave
	public static int play(GameScene scene) {
		List<Move> moves = solve(scene);
		foreach (Move move in moves) {
			slide(scene, move);
		}
		Engine.runSeconds(2);
		return moves.Count;
	}

	// the art of the n-th active image of that name
	public static string artName(string name, int nth = 1) {
		foreach (GameObject root in Engine.rootObjects) {
			foreach (Image image in root.GetComponentsInChildren<Image>()) {
				if (image.name == name && --nth == 0) {
					return image.sprite.name;
				}
			}
		}
		return null;
	}
}

/// <summary>
/// The update server's stand-in as the start serves it: a folder over HTTP on 127.0.0.1.
/// </summary>
class FolderServer : IDisposable {
	readonly HttpListener listener = new HttpListener();
	public readonly string url;

	public FolderServer(string folder) {
		int port = new System.Random().Next(20000, 40000);
		url = "http://127.0.0.1:" + port;
		listener.Prefixes.Add(url + "/");
		listener.Start();
		new Thread(() => {
			while (listener.IsListening) {
				try {
					HttpListenerContext context = listener.GetContext();
					string path = Path.Combine(folder, context.Request.Url.AbsolutePath.TrimStart('/'));
					if (File.Exists(path)) {
						byte[] bytes = File.ReadAllBytes(path);
						context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					} else {
						context.Response.StatusCode = 404;
					}
					context.Response.Close();
				} catch (Exception) {
				}
			}
		}) { IsBackground = true }.Start();
	}

	public static string updateServerFolder() {
		return Path.Combine(Path.GetDirectoryName(Application.streamingAssetsPath.TrimEnd('/')), "..", "stubs", "update-server");
	}

	public void Dispose() {
		listener.Stop();
	}
}
