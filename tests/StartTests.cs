using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheGameStartsAtTheLoginWindow()
	{
		Game.Start();
		Game.Run(1);
		string screen = Game.Show();
		Assert.StartsWith("[WindowLogin]", screen);
		Assert.Contains("loginWindow_loginBtn: button", screen);
		Assert.Contains("loginWindow_guestplayBtn: button", screen);
		Assert.DoesNotContain("[ConnectionJob]", screen);
		Assert.Empty(Engine.exceptions);
	}
}
