using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the example does (its scenes, its input lines) in a fresh save folder.
public abstract class GameTest : IDisposable
{
	protected GameTest ()
	{
		Engine.Reset();
		Debug.isDebugBuild = false;
		Screen.width = 800; Screen.height = 600;
		Application.platform = RuntimePlatform.LinuxPlayer;
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Program.Paced = false;
		Scenes.ServerUrl = null;
		Scenes.RegisterAll();
	}

	// Loads a scene as the engine does and lets it settle.
	protected void Load (string scene, float seconds = 1f)
	{
		Engine.LoadScene(scene);
		Program.RunFor(seconds);
	}

	// From the loading screen into the main menu, as the example starts.
	protected void StartGame ()
	{
		Load("Loading", 2f);
		Assert.NotNull(GameManager.Instance);
	}

	// A new game in slot 0, from the main menu's buttons.
	protected void NewGame ()
	{
		StartGame();
		Do("Panel-MainMenu ActivateButtons", "click btn2", "click Slot-0");
	}

	protected void Do (params string[] lines)
	{
		foreach (string line in lines) Program.Do(line);
	}

	protected GameObject Panel (string name)
	{
		return ScreenHelper.Instance.GetScreen(name);
	}

	protected string Shown ()
	{
		return Program.Render();
	}

	public virtual void Dispose ()
	{
		Assert.Empty(Engine.Errors);
	}
}
