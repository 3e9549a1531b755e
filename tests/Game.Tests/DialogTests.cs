using UnityEngine;
using Xunit;

public class DialogTests : Scene
{
	static void Click()
	{
		Host.Press(GameObject.Find("DialogHandler"), "DialogPanelClicked");
		Run(0.05f);
	}

	[Fact]
	public void ADialogPausesTheGameTypesItsLinesAndTheGameGoesOnAfterTheTutorial()
	{
		Room(() =>
		{
			DialogContainer dialog = Menus.Dialog("Sign", null, "Swipe on Finn to run and jump!", "Slice the baddies!");
			dialog.transform.position = new Vector3(50, 20, 0);
			Build.Box(dialog.gameObject, 10, 40, true);
			dialog.onlyTriggerOnce = true;
			dialog.startWalkingAfter = true;
			dialog.skipDialogAfter = true;
			GameObject screen = Build.Obj("TutorialPicture");
			Build.Add<TutorialScreen>(Build.Obj("Tutorial"), t => t.screen = screen);
			screen.active = false;
			dialog.tutorialAfter = Object.FindObjectOfType(typeof(TutorialScreen)) as TutorialScreen;
		});
		OnFinn(0.2f, 0);
		Run(0.5f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(DialogHandler.IsVisible);
		Assert.False(Finn.HasInput);
		SpriteText text = DialogHandler.Instance.textReference;
		Run(0.4f);
		Assert.InRange(text.Text.Length, 1, "Swipe on Finn to run and jump!".Length - 1);
		Click();
		Assert.Equal("Swipe on Finn to run and jump!", text.Text);
		Click();
		Run(0.8f);
		Assert.StartsWith("Slice", text.Text);
		Click();
		Click();
		Run(1f);
		Assert.False(DialogHandler.IsVisible);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(GameObject.Find("TutorialPicture") != null);
		Assert.False(GUIHandler.Instance.GameIsRunning);
		Press("Tutorial", "Close");
		Run(0.1f);
		Assert.True(GUIHandler.Instance.GameIsRunning);
		Assert.False(PauseContainer.IsPaused);
		Assert.Equal(1f, Finn.Direction);
		Assert.True(DialogContainer.skipDialog);
	}
}
