using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewGameStartsTheInitialQuestInTheFirstPlace ()
	{
		NewGame();
		Assert.False(GameManager.Instance.menuScreen);
		Assert.Equal("Village", GameManager.Instance.place);
		Assert.Equal(QuestState.Started, GameManager.Instance.currentQuest.questState);
		Assert.True(Panel("Panel-Quest").activeSelf);
	}
}
