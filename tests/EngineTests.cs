using UnityEngine;
using Xunit;

public class EngineTests
{
	private class Counter : MonoSingleton<Counter>
	{
		public int inits;
		public int initsAtStart = -1;

		public override void Init()
		{
			inits++;
		}

		private void Start()
		{
			initsAtStart = inits;
		}
	}

	[Fact]
	public void MonoSingletonIsOneInstanceInitialisedOnceBeforeStartAndMadeAnewAfterALoad()
	{
		Game.Start();
		Counter first = MonoSingleton<Counter>.instance;
		Assert.Same(first, MonoSingleton<Counter>.instance);
		Engine.Frame();
		Assert.Equal(1, first.inits);
		Assert.Equal(1, first.initsAtStart);

		Application.LoadLevel("Choose");
		Engine.Frame();
		Assert.True(first == null);
		Counter second = MonoSingleton<Counter>.instance;
		Assert.NotSame(first, second);
		Assert.Equal(1, second.inits);
	}
}
