/*
 * Task kinds with implicit values, Broadcast 0 to ExampleTask 15; reordering members renumbers
 * them.
 */
namespace TELRELIN.Tasks.Base
{
	public enum TaskType
	{
		Broadcast,
		BackgroundTask,
		CharacterTask,
		NetworkTask,
		FieldTask,
		BattleTask,
		PlayerTask,
		FadeTask,
		SyntheticTask,
		DummyFieldTask,
		EffectTask,
		DummyTitleTask,
		ATBBattleTask,
		TitleTask,
		MainTask,
		ExampleTask
	}
}
