/*
 * A base for NPC behaviours: Awake caches the Animator, and activePlatforms holds a string that
 * setActivePlatforms replaces.
 */
using UnityEngine;

public class NPCController : MonoBehaviour {

  protected Animator animator;
  public string activePlatforms;

  protected virtual void Awake() {
    animator = GetComponent<Animator>();
  }

  public void setActivePlatforms(string activePlatforms) {
    this.activePlatforms = activePlatforms;
  }
}
