using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void ANewPlayerReachesTheCityThroughTheIntrosSkipButton()
	{
		Game.ToCity();
		Assert.Equal("City", Application.loadedLevelName);
		Assert.Equal("Kari", MonoSingleton<SettingsManager>.instance.chosenName);
	}
}
