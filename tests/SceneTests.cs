/*
 * These tests run the standard-asset helper components in a loaded scene. Host.RunFrame steps a
 * frame with the given delta time, and the tests check what each component did. Where a component
 * reads private serialized data, the test fills it in through reflection.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Utility;
using Xunit;

public class SceneTests {
  const string FirstScene = "Assets/Scenes/Main.unity";

  [Fact]
  public void EventSystemCheckerMakesAForcedEventSystemOnlyWhenNoneExists() {
    // Two checkers are added, yet only one EventSystem ends up in the scene. Its
    // StandaloneInputModule sits on the same object and is forced active.
    SceneManager.LoadScene(FirstScene);
    new GameObject("Checker").AddComponent<EventSystemChecker>();
    new GameObject("Checker").AddComponent<EventSystemChecker>();

    EventSystem eventSystem = Assert.Single(UnityEngine.Object.FindObjectsOfType<EventSystem>());
    StandaloneInputModule module = Assert.Single(UnityEngine.Object.FindObjectsOfType<StandaloneInputModule>());
    Assert.Same(eventSystem.gameObject, module.gameObject);
    Assert.True(module.forceModuleActive);
  }

  [Fact]
  public void ForcedResetReloadsTheFirstSceneWhenResetObjectIsPressed() {
    SteamPlatform platform = Game.Start();
    SceneManager.LoadScene(FirstScene);
    new GameObject("Reset").AddComponent<ForcedReset>();
    GameObject player = new GameObject("Player");

    Host.RunFrame(0.02f);
    // Unity's bool conversion on an object is false once the object is destroyed.
    Assert.True(player);
    // The frame run with "ResetObject" reloads the first scene. The player and the ForcedReset are
    // destroyed, but the platform object survives the reload.
    Host.RunFrame(0.02f, "ResetObject");
    Assert.False(player);
    Assert.Null(UnityEngine.Object.FindObjectOfType<ForcedReset>());
    Assert.True(platform);
    Assert.Equal(FirstScene, SceneManager.GetSceneAt(0).path);
  }

  [Fact]
  public void FollowTargetKeepsItsOffsetFromTheTarget() {
    SceneManager.LoadScene(FirstScene);
    GameObject player = new GameObject("Player");
    FollowTarget camera = new GameObject("Camera").AddComponent<FollowTarget>();
    camera.target = player.transform;

    player.transform.position = new Vector3(1f, 2f, 3f);
    Host.RunFrame(0.02f);
    // The target is at (1,2,3) and the camera ends at (1,9.5,3). That is an offset of 7.5 straight
    // up, with no change in x or z.
    Assert.Equal(new Vector3(1f, 9.5f, 3f), camera.transform.position);
  }

  class BobbingCamera : MonoBehaviour {
    /// <summary>
    /// The bob runs only as a coroutine, so this component starts it in Start to give the test a
    /// driver.
    /// </summary>
    public LerpControlledBob bob = new LerpControlledBob { BobDuration = 0.2f, BobAmount = 0.1f };

    void Start() {
      StartCoroutine(bob.DoBobCycle());
    }
  }

  [Fact]
  public void LerpControlledBobRisesToItsAmountAndComesBackToZero() {
    SceneManager.LoadScene(FirstScene);
    LerpControlledBob bob = new GameObject("Camera").AddComponent<BobbingCamera>().bob;

    // With 0.05 s frames and a BobDuration of 0.2, the offset is 0.05 after three frames and 0.1
    // after five. After ten frames it is back to exactly zero.
    for (int frame = 0; frame < 3; ++frame) Host.RunFrame(0.05f);
    Assert.Equal(0.05, bob.Offset(), 5);
    Host.RunFrame(0.05f);
    Host.RunFrame(0.05f);
    Assert.Equal(0.1, bob.Offset(), 5);
    for (int frame = 0; frame < 5; ++frame) Host.RunFrame(0.05f);
    Assert.Equal(0f, bob.Offset());
  }

  [Fact]
  public void AutoMobileShaderSwitchReplacesTheListedShaderOnly() {
    SceneManager.LoadScene(FirstScene);
    // The shader swap matches shaders by reference, so separate Shader objects stand for the
    // separate shaders.
    Shader standard = new Shader { name = "Standard" }, mobile = new Shader { name = "Mobile" }, unlit = new Shader { name = "Unlit" };
    Renderer ground = new GameObject("Ground").AddComponent<Renderer>();
    ground.sharedMaterials = new[] { new Material { shader = standard }, new Material { shader = unlit } };

    // As when a scene loads, the switch's serialized list is filled and then the switch is enabled.
    AutoMobileShaderSwitch shaderSwitch = new GameObject("Switch").AddComponent<AutoMobileShaderSwitch>();
    var list = (AutoMobileShaderSwitch.ReplacementList)typeof(AutoMobileShaderSwitch)
      .GetField("m_ReplacementList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shaderSwitch);
    list.items = new[] { new AutoMobileShaderSwitch.ReplacementDefinition { original = standard, replacement = mobile } };
    typeof(AutoMobileShaderSwitch).GetMethod("OnEnable", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shaderSwitch, null);

    // Only the listed Standard shader is replaced. The Unlit material on the same renderer keeps
    // its shader.
    Assert.Same(mobile, ground.sharedMaterials[0].shader);
    Assert.Same(unlit, ground.sharedMaterials[1].shader);
  }
}
