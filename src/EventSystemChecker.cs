using UnityEngine;
using UnityEngine.EventSystems;
// Attach This script to a scene object where you want the Event system if its missing 
public class EventSystemChecker : MonoBehaviour {
  void Awake() {
    // This runs in Awake so an EventSystem exists before UI input is handled. An existing one is
    // reused.
    if(!FindObjectOfType<EventSystem>()) {
      GameObject obj = new GameObject("EventSystem");
      obj.AddComponent<EventSystem>();
      var standaloneInputModule = obj.AddComponent<StandaloneInputModule>();
      // This keeps the module processing input even when it would not activate on its own.
      standaloneInputModule.forceModuleActive = true;
    }
  }
}
