/*
 * Runs the game's build-time tools in the engine and checks their output against what the game
 * reads. The pack data test points streamingAssetsPath at a temp copy holding pack files 1 and 2.
 * It runs the encrypt scene up to pack 3, then builds the game on that folder to see both packs
 * load. The timing test runs the solver timing scene over three levels and reads the file it
 * writes. The signing test rebuilds the storage service's MD5 authorization by hand and compares
 * it with both makers' output.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// the pack data tool, the solver timing tool and the storage request signing
public class ToolTests {
	/// <summary>
	/// Each call gives a new folder name under the system temp path, so runs share no files.
	/// </summary>
	static string tempFolder() {
		return Path.Combine(Path.GetTempPath(), "blocks-tool-" + Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void packDataToolWritesFilesTheGameLoads() {
		Engine.reset();
		string streaming = tempFolder();
		Directory.CreateDirectory(streaming + "/PackageData");
		File.Copy(Application.streamingAssetsPath + "/PackageData/1.txt", streaming + "/PackageData/1.txt");
		// Pack 2 is written by hand with unLockStar 5 and a single level, so its loaded values can
		// be told apart from pack 1's.
		File.WriteAllText(streaming + "/PackageData/2.txt", "{\"package\":{\"index\":2,\"unLockStar\":5,\"levelCount\":1,\"levels\":[4726]}}");
		Directory.CreateDirectory(streaming + "/LevelData");
		File.Copy(Application.streamingAssetsPath + "/LevelData/data.bytes", streaming + "/LevelData/data.bytes");
		// Set only after the copies, which read from the real streaming assets path.
		Application.streamingAssetsPath = streaming;
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// The tool reports its exception on the console, so output is captured and Console.Out is
		// restored in finally even if loadScene throws.
		Console.SetOut(output);
		try {
			// a missing pack 3 stops the tool with an error, after packs 1 and 2
			Scenes.buildEncrypt(3, 1);
			Engine.loadScene();
		} finally {
			Console.SetOut(console);
		}
		Assert.Contains("FileNotFoundException", output.ToString());
		Assert.False(File.Exists(streaming + "/PackageData/3.bytes"));

		Engine.reset();
		Application.streamingAssetsPath = streaming;
		Application.persistentDataPath = tempFolder();
		GameScene scene = Scenes.buildGame(TestGame.noServer);
		Engine.loadScene();
		// The game built on the same folder loads the two packs, and packages[1] holds pack 2's
		// hand-written values.
		Assert.Equal(2, scene.packageDataController.packages.Count);
		Assert.Equal(5, scene.packageDataController.packages[1].unLockStar);
		Assert.Equal(new List<int> { 4726 }, scene.packageDataController.packages[1].levels);
	}

	[Fact]
	public void timingToolWritesALinePerLevel() {
		Engine.reset();
		Application.persistentDataPath = tempFolder();
		// 2401 to 2403 inclusive is three levels, one line each.
		SolutionTimeCounter counter = Scenes.buildTiming(2401, 2403);
		Engine.loadScene();
		Engine.runFrames(10);
		string[] lines = File.ReadAllLines(Application.persistentDataPath + "/timeData.txt");
		Assert.Equal(3, lines.Length);
		Assert.StartsWith("难度:MapDifficultNormal, 关卡号:2401, 用时: ", lines[0]);
		Assert.DoesNotContain(Engine.rootObjects, root => root.name == "SolutionTimeCounter");
	}

	static string md5(string text, string format) {
		// Format "x2" gives lowercase hex and "X2" uppercase.
		return string.Concat(MD5.HashData(Encoding.ASCII.GetBytes(text)).Select(b => b.ToString(format)));
	}

	[Fact]
	public void storageRequestsAreSigned() {
		Dictionary<string, string> header = UpYunHeadersMaker.getUpYunHeader("op", "secret", "/bucket/versions.json", 12, "GET");
		// The date is read back from the returned header, so the test checks it is within a minute
		// of now and reuses it in the expected signature.
		DateTime date = DateTime.ParseExact(header["Date"], "r", CultureInfo.InvariantCulture);
		Assert.True(Math.Abs((DateTime.UtcNow - date).TotalMinutes) < 1);
		string signed = "GET&/bucket/versions.json&" + header["Date"] + "&12&";
		// Header form: "UpYun op:" followed by the lowercase MD5 of the method, path, date and 12
		// joined by "&", with the lowercase MD5 of the secret appended.
		Assert.Equal("UpYun op:" + md5(signed + md5("secret", "x2"), "x2"), header["Authorization"]);

		Dictionary<string, string> form = UpYunFromMaker.getUpYunFrom("op", "secret", "/bucket/versions.json", 12, "GET").fields;
		signed = "GET&/bucket/versions.json&" + form["Date"] + "&12&";
		// The form maker uses uppercase hex for both hashes and has no "UpYun " prefix.
		Assert.Equal("op:" + md5(signed + md5("secret", "X2"), "X2"), form["Authorization"]);
	}
}
