using System.IO;
using UnityEngine;
using Xunit;

public class HostTests
{
	[Fact]
	public void StartsOnCommonAndAnswersWaitScreenQuit()
	{
		GameHost host = new GameHost();
		string data = Path.Combine(Path.GetTempPath(), "host-tests-" + Path.GetRandomFileName());
		host.Start(data);
		try
		{
			Assert.Equal("Common", Application.loadedLevelName);
			float before = Time.time;
			Assert.Equal("", host.Execute("wait 1"));
			// wait answers with an empty string and moves game time on by at least the second
			// asked for.
			Assert.True(Time.time - before >= 1f);
			Assert.NotEqual("", host.Execute("screen"));
			// An unknown command is answered with text and does not throw.
			Assert.StartsWith("unknown command", host.Execute("jump"));
			host.Execute("quit");
			Assert.True(host.Quit);
		}
		finally
		{
			host.Stop();
			Directory.Delete(data, true);
		}
	}
}
