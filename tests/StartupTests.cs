using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("client")]
public class StartupTests
{
	// The first scene reads the four kinds of config file, asks the server for the skin and the
	// attributes, and goes on to the login scene when no newer version is out.
	[Fact]
	public void StartLoadsSettingsAndGoesToIntroScene()
	{
		Client.Start();
		Client.RunUntil(() => Client.InScene("IntroScene"), "IntroScene");
		var global = Global.global;
		Assert.Equal("poker", Format.ToString(global.websiteConfig["agentKey"]));
		Assert.StartsWith("http://127.0.0.1:", Format.ToString(global.skinInfo["host"]));
		Assert.True(global.langCommonMessage.Count > 0);
		Assert.True(global.colorConfig.HasField("common"));
		Client.RunUntil(() => global.attributes != null, "attributes");
	}

	// A newer version on the server stops at the update popup instead of going on.
	[Fact]
	public void NewerVersionShowsTheUpdatePopup()
	{
		var state = GameServer.ServerHost.State;
		lock (state.Sync) state.Skin["version"] = "1.1.0";
		try
		{
			Client.Start();
			Client.RunUntil(() => CommonUiPopup.popup.isOpened, "the update popup");
			Assert.Equal("Ver. 1.0.0", GameObject.Find("Canvas/LiveUpdate").GetComponent<LiveUpdate>().verTxt.text);
			Assert.Contains("v1.1.0", CommonUiPopup.popup.bodyText.text);
			Engine.RunFor(0.5);
			Assert.True(Client.InScene(Scenes.First));
		}
		finally
		{
			lock (state.Sync) state.Skin["version"] = "1.0.0";
		}
	}
}
