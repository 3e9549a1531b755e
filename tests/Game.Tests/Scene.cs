using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty engine, with its saved data in a fresh folder.
public abstract class Scene : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "program-test-" + Guid.NewGuid().ToString("N"));

	protected Scene()
	{
		Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
		Host.echo = false;
		Host.Reset();
	}

	public void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	/// Loads a scene built by the given code, the way Application.LoadLevel would.
	protected static void Load(string name, Action build)
	{
		Host.SceneBuilder = n => { if (n == name) build(); };
		Host.LoadLevel(name);
	}
}
