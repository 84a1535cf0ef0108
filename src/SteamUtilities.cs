/*
 * Tracks whether the Steam overlay is open. When Steam is initialized at construction, a callback
 * is registered whose handler sets the flag exposed by IsOverlayActive.
 */
using Steamworks;
using UnityEngine;

public class SteamUtilities {
  public SteamUtilities() {
    isOverlayActive = false;
    // If Steam is not initialized here, no callback is registered and IsOverlayActive stays false
    // for this instance's lifetime.
    if (SteamManager.Initialized) {
      CreateCallbacks();
    }
  }

  #region Variables

  private CGameID m_GameID;
  private bool isOverlayActive;
  #endregion
  #region Access
  public bool IsOverlayActive { get { return isOverlayActive;} }
  #endregion


  protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
  private void CreateCallbacks() {
    m_GameID = new CGameID(SteamUtils.GetAppID());
    m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
  }
  private void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
    if (pCallback.m_bActive != 0) {
      isOverlayActive = true;
      if (Debugger.Platform) Debug.Log("Steam Overlay has been activated");

    } else {

      isOverlayActive = false;
      if (Debugger.Platform) Debug.Log("Steam Overlay has been closed");
    }
  }
}
