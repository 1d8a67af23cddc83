using System.IO;
using System.Xml;
using TELRELIN.GameData;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using TELRELIN.NetworkTasks;
using TELRELIN.Tasks.Base;

namespace Game.Tests
{
	[Collection("game")]
	public class DataTests
	{
		// A reply packed as the server packs it, read by NetworkTask's RecvBinary, reaches MainTask's handler:
		// a note shows its string in a common ask.
		[Fact]
		public void ServerNoteReachesMainTaskAndShows()
		{
			Game.LogIn();
			M2C_Note note = new M2C_Note() { uNoteID = 1017, Params = new string[0], bShowTitle = true };
			// Pack fills note.Data, which RecvBinary then reads as though it came from the socket.
			note.Pack();
			((NetworkTask)GData.GetTask(TaskType.NetworkTask)).RecvBinary(note.Data);
			// The handler's window is looked for only after two frames have run.
			StartScene.Frames(2);
			Assert.True(Game.Shows("CommonAskWnd(Clone)/m_ContentLabel: " + _GAMEDATA_<uint, _STRINGDATA_>.GetData(1017).pString));
		}

		// The shipped setting file loads through the game's own LoadData, and the price helpers compute from its rows:
		// each energy refill today costs the next step, the last step repeats.
		[Fact]
		public void SettingFileLoadsAndPricesStepUp()
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", "setting", "setting.xml");
			List<string> tables = _GAMEDATA_.LoadData(new XmlTextReader(new StringReader(File.ReadAllText(file))));
			Assert.Contains("_PRICEDATA_", tables);
			int[] steps = _GAMEDATA_<uint, _PRICEDATA_>.GetData(6).nParam;
			Assert.Equal(steps[0], _PRICEDATA_.GetEnergyResume(0));
			Assert.Equal(steps[1], _PRICEDATA_.GetEnergyResume(1));
			// An index past the table's last step, such as 100, gives the last step again.
			Assert.Equal(steps[steps.Length - 1], _PRICEDATA_.GetEnergyResume(100));
			Assert.Equal("Local Test Server", _GAMEDATA_<uint, _CONNECTION_>.GetByIndex(0).pName);
		}

		// A setting server that can't be reached leaves the version unknown (the title then can't go on).
		[Fact]
		public void UnreachableSettingServerGivesUnknownVersion()
		{
			string cache = Path.Combine(Path.GetTempPath(), "game-tests-cache-" + Environment.ProcessId);
			Directory.CreateDirectory(cache);
			// MD5 is cleared so that Until waits for this call's own result and not an earlier
			// one.
			_GAMEDATA_.MD5 = string.Empty;
			_GAMEDATA_.LoadDataFromURLAsync("http://127.0.0.1:9/fts_setting/", cache);
			Assert.True(Game.Until(() => _GAMEDATA_.MD5 != string.Empty));
			Assert.Equal("Unknown Version.", _GAMEDATA_.MD5);

			_GAMEDATA_.MD5 = string.Empty;
			_GAMEDATA_.LoadDataFromURLAsync("http://127.0.0.1:5357/fts_setting/", cache);
			Assert.True(Game.Until(() => _GAMEDATA_.MD5 != string.Empty));
			// A reachable server gives a 32-character digest in place of the unknown text.
			Assert.Equal(32, _GAMEDATA_.MD5.Length);
		}
	}
}
