using System.IO;

// A copy of the stand-in server's data for one test, where the test writes its own answers.
public static class TestServer
{
	// Copies stubs/GameServer/data into the folder and returns the folder.
	public static string Copy(string folder)
	{
		string source = Path.Combine(GameHost.FindRoot(), "stubs", "GameServer", "data");
		foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
		{
			string target = Path.Combine(folder, Path.GetRelativePath(source, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target, true);
		}
		return folder;
	}

	// Makes the request path ("ajax/regist/login") answer the JSON given.
	public static void Answer(string folder, string path, string json)
	{
		string file = Path.Combine(folder, path + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, json);
	}
}
