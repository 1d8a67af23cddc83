using TELRELIN.GameData;

namespace Game.Tests
{
	[Collection("game")]
	public class StartTests
	{
		// Job 1: the settings load from the server stand-in and the title lists its servers.
		[Fact]
		public void StartLoadsSettingsAndShowsTheServerList()
		{
			Game.Start();
			Assert.True(Game.Until(() => TitleControll.m_ConnectionData != null));
			Assert.NotEqual("Unknown Version.", _GAMEDATA_.MD5);
			Assert.Equal("Local Test Server", TitleControll.m_ConnectionData.pName);
			Assert.True(Game.Shows("Local Test Server"));
		}
	}
}
