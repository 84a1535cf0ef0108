using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The Unity and Steam stand-ins hold one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Ends the last run as Unity does on quit, then starts a new one with its own cloud folder, booted as the game's
/// boot code does.
/// </summary>
static class Game {
  public static SteamPlatform Start(string cloudFolder = null) {
    Application.Quit();
    Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", cloudFolder ?? Directory.CreateTempSubdirectory("cloud").FullName);
    // Platform.Initialize runs once per run: a new run starts with its statics cleared.
    Platform._platform = null;
    typeof(Platform).GetField("_platformInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    Platform.Initialize();
    return (SteamPlatform)Platform.Current;
  }

  public static void Frames(int count) {
    for (int i = 0; i < count; ++i) Host.RunFrame(0.02f);
  }
}
