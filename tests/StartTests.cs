/*
 * Checks the start-up: the app gets the Start message, the body has its default texture and
 * underwear, and no error is logged.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartUpPutsTheDefaultTexturesAndUnderwearOnAndTellsTheApp()
	{
		TestScene.Start();
		Assert.Contains("SendUnityMsg,Start", UnityPlayer.AndroidCalls);
		Assert.Equal("body2_0", TestScene.MainTexture("body"));
		Assert.True(TestScene.Worn("c1_a"));
		Assert.True(TestScene.Worn("b1_aa"));
		Assert.Empty(TestScene.Errors());
	}
}
