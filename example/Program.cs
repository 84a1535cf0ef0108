// The start: this program plays the part Unity plays for the game. It loads the first scene, boots the platform as
// the game's boot code does, builds the scene's objects with the game's components, runs frames, counts this launch
// in the save slot and quits, which saves the slot.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Utility;

const float frameTime = 1f / 60f;

SceneManager.LoadScene("Assets/Scenes/Main.unity");
Platform.Initialize();
SteamPlatform platform = (SteamPlatform)Platform.Current;
Console.WriteLine("Platform: " + platform.Status);

// The first scene's objects, as its scene file holds them.
new GameObject("EventSystemChecker").AddComponent<EventSystemChecker>();
new GameObject("ResetButton").AddComponent<ForcedReset>();
GameObject player = new GameObject("Player");
FollowTarget camera = new GameObject("Camera").AddComponent<FollowTarget>();
camera.target = player.transform;
LerpControlledBob bob = new LerpControlledBob { BobDuration = 0.2f, BobAmount = 0.1f };
camera.StartCoroutine(bob.DoBobCycle());
Shader standard = new Shader { name = "Standard" }, mobile = new Shader { name = "Mobile/Diffuse" };
Renderer ground = new GameObject("Ground").AddComponent<Renderer>();
ground.sharedMaterials = new[] { new Material { shader = standard } };
// Unity fills the switch's serialized list from the scene file, then enables it.
AutoMobileShaderSwitch shaderSwitch = new GameObject("ShaderSwitch").AddComponent<AutoMobileShaderSwitch>();
var replacements = (AutoMobileShaderSwitch.ReplacementList)typeof(AutoMobileShaderSwitch)
  .GetField("m_ReplacementList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shaderSwitch);
replacements.items = new[] { new AutoMobileShaderSwitch.ReplacementDefinition { original = standard, replacement = mobile } };
typeof(AutoMobileShaderSwitch).GetMethod("OnEnable", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shaderSwitch, null);

for (int frame = 1; frame <= 30; ++frame) {
  player.transform.position = new Vector3(frame, 0f, 0f);
  Host.RunFrame(frameTime);
  if (frame % 6 == 0) Console.WriteLine("Frame " + frame + ": camera at " + camera.transform.position + ", bob offset " + bob.Offset().ToString("F3"));
}
Console.WriteLine("All leaderboards found: " + platform.LeaderboardsFound);
Console.WriteLine("EventSystems: " + UnityEngine.Object.FindObjectsOfType<EventSystem>().Length + ", ground shader: " + ground.sharedMaterials[0].shader.name);
Host.RunFrame(frameTime, "ResetObject");
Console.WriteLine("ResetObject pressed: scene " + SceneManager.GetSceneAt(0).path + " reloaded, player left: " + (bool)player + ", platform left: " + (bool)platform);

int launches = MyPlayerPrefs.GetInt("launches") + 1;
MyPlayerPrefs.SetInt("launches", launches);
Console.WriteLine("Launch count: " + launches);

Application.Quit();
