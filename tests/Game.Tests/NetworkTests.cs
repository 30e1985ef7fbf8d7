using System;
using System.IO;
using UnityEngine.Internal;
using Xunit;

// The network layer from the program's start: the Host starts the stand-in game server and points
// GAME_SERVER_URL at it; the game's NetworkManager (in Common) sends a request over HTTP and its
// answer fills the model, or a path with no answer reaches the caller as an error.
public class NetworkTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "network-tests-" + Path.GetRandomFileName());

	public NetworkTests()
	{
		host.Start(data);
	}

	public void Dispose()
	{
		host.Stop();
		Directory.Delete(data, true);
	}

	[Fact]
	public void LoginAnswerFillsTheModel()
	{
		AccountLogin ack = null;
		Singleton<NetworkManager>.I.Request<AccountLoginSend, AccountLogin>(AccountLogin.URL, new AccountLoginSend(), r => ack = r);
		Engine.RunUntilIdle();

		Assert.Equal(App.Network.Error.None, ack.Error);
		Assert.Equal("local-user", ack.result.uh);
	}

	[Fact]
	public void MissingAnswerReachesTheCallerAsAnError()
	{
		AccountLogin ack = null;
		Singleton<NetworkManager>.I.Request<AccountLogin>("ajax/no/such/path", r => ack = r);
		Engine.RunUntilIdle();

		Assert.Equal(App.Network.Error.DetectHttpError, ack.Error);
		Assert.False(Singleton<NetworkManager>.I.IsConnecting());
	}
}
