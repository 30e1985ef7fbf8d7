using System;
using System.IO;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

// The boot from the program's start: the Host loads Common, SceneManager plays the loading step and
// changes to OutGame, whose OutGameManager builds the menus and opens the title screen; then the
// common dialogs and the rules the boot rests on.
public class CoreTests : IDisposable
{
	readonly GameHost host = new GameHost();
	/// <summary>
	/// xUnit builds a new instance for each test, so every test boots its own host on its own fresh
	/// data folder.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "core-tests-" + Path.GetRandomFileName());

	public CoreTests()
	{
		host.Start(data);
	}

	public void Dispose()
	{
		host.Stop();
		// The host is stopped before its data folder is deleted, with everything in it.
		Directory.Delete(data, true);
	}

	[Fact]
	public void BootsToTheTitleScreen()
	{
		string screen = host.Execute("screen");

		Assert.Equal(SceneManager.Scene.OutGame, SceneManager.CurrentScene);
		Assert.Equal(OutGameManager.Scene.Title, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Contains("UI_Title(Clone)", screen);
		Assert.Contains("UILabel.text=\"Clear cache\"", screen);
		// The title is shown uncovered: the fade that covered the change has gone.
		Assert.False(Singleton<UIManager>.I.CommonUI.FadeTexture.gameObject.activeInHierarchy);
	}

	[Fact]
	public void CommonDialogAnswersItsButton()
	{
		Dialog.Result answer = Dialog.Result.None;
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "Go on?", r => answer = r);
		// The dialog is read only after a second of game time, once it has been opened.
		host.Execute("wait 1");
		Assert.Contains("UILabel.text=\"Go on?\"", host.Execute("screen"));

		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");

		Assert.Equal(Dialog.Result.No, answer);
		Assert.False(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
	}

	[Fact]
	public void NetworkErrorDialogShowsTheCodeAndAsksToRetry()
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, App.Network.Error.TimeOut);

		string body = Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text;
		MessageManager texts = Singleton<MessageManager>.I;
		Assert.StartsWith(texts.GetMessage(Message.Common_msg.ERR_TIMEOUT), body);
		// The code is shown zero-padded to eight digits, so a code of 5 reads "00000005".
		Assert.Contains(((int)App.Network.Error.TimeOut).ToString("D8"), body);
		Assert.EndsWith(texts.GetMessage(Message.Common_msg.SYS_DIALOG_SUFFIX_RETRY), body);
	}

	[Fact]
	public void ErrorWithoutItsOwnTextShowsTheUnknownError()
	{
		// An error with no text of its own falls back to the ERR_UNKNOWN text.
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_UNKNOWN), UI_Common.GetNetworkErrorMessage(App.Network.Error.ERROR_BEING_CHALLENGED));
	}

	[Fact]
	public void SecondDialogClosesTheFirstWithNo()
	{
		Dialog.Result first = Dialog.Result.None, second = Dialog.Result.None;
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, "First", r => first = r);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "Second", r => second = r);
		host.Execute("wait 1");

		// Opening the second dialog answers the still-open first one with No.
		Assert.Equal(Dialog.Result.No, first);
		Assert.Equal("Second", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		// An OK dialog reports its single button as Yes.
		Assert.Equal(Dialog.Result.Yes, second);
	}

	[Fact]
	public void SceneChangeAskedDuringAnotherIsDropped()
	{
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal);
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Title);
		// Both changes are asked for before the engine runs. The second comes while the first is
		// still under way and is dropped, so Fatal stays current.
		Engine.RunUntilIdle();

		Assert.Equal(OutGameManager.Scene.Fatal, Singleton<OutGameManager>.I.GetCurrentScene());
	}
}
