/*
 * Walks through the Level_000 opening dialog. The dialog stops time, types its text, and finishes
 * a line on a click; after the last line it shows a tutorial picture whose Close button resumes
 * the game.
 */
using UnityEngine;
using Xunit;

public class DialogTests : Scene
{
	/// <summary>
	/// Each click sends the DialogPanelClicked message to the DialogHandler object, followed by a
	/// short Run.
	/// </summary>
	static void Click()
	{
		Host.Press(GameObject.Find("DialogHandler"), "DialogPanelClicked");
		Run(0.05f);
	}

	[Fact]
	public void ADialogPausesTheGameTypesItsLinesAndTheGameGoesOnAfterTheTutorial()
	{
		Start("Level_000");
		Run(0.5f);
		OnFinn(0.2f, 0);
		Run(0.5f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(DialogHandler.IsVisible);
		Assert.False(Finn.HasInput);
		SpriteText text = DialogHandler.Instance.textReference;
		Run(0.4f);
		// Part-way through typing, the text holds at least one character and fewer than the full
		// line.
		Assert.InRange(text.Text.Length, 1, "Swipe on Finn to run and jump!".Length - 1);
		// The first click completes the line being typed; the next click moves on to the following
		// line.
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
		// The skip flag is set once the dialog has been seen.
		Assert.True(DialogContainer.skipDialog);
	}
}
