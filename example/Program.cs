// The start: this program plays the part Unity plays for the game. It loads the first scene, boots the platform as
// the game's boot code does, runs frames, counts this launch in the save slot and quits, which saves the slot.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

SceneManager.LoadScene("Assets/Scenes/Main.unity");
Platform.Initialize();
SteamPlatform platform = (SteamPlatform)Platform.Current;
Console.WriteLine("Platform: " + platform.Status);

for (int frame = 0; frame < 10; ++frame) {
  Host.RunFrame(1f / 60f);
}
Console.WriteLine("All leaderboards found: " + platform.LeaderboardsFound);

int launches = MyPlayerPrefs.GetInt("launches") + 1;
MyPlayerPrefs.SetInt("launches", launches);
Console.WriteLine("Launch count: " + launches);

Application.Quit();
