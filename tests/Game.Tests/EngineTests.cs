using System.IO;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

// The engine and NGUI stand-ins as the game's screens use them, from the Host's start.
public class EngineTests : System.IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "engine-tests-" + Path.GetRandomFileName());

	public EngineTests()
	{
		host.Start(data);
	}

	public void Dispose()
	{
		host.Stop();
		Directory.Delete(data, true);
	}

	// UI_Dialog turns its buttons' colliders off while it closes, so a tap then cannot change the answer.
	[Fact]
	public void ClosingDialogTakesNoTap()
	{
		UI_Dialog dialog = ((GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/UI_Dialog"))).GetComponent<UI_Dialog>();
		Dialog.Result result = Dialog.Result.None;
		dialog.Open(Dialog.Type.YesNo, "Leave?", r => result = r);
		Engine.RunFor(0.5f);

		dialog.Close(Dialog.Result.No);
		Assert.StartsWith("no click", host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes"));
		Engine.RunFor(0.5f);
		Assert.Equal(Dialog.Result.No, result);
		Assert.False(dialog.gameObject.activeSelf);
	}
}
