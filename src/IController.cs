using UnityEngine;

public interface IController {
    void setCurrentPlatform(Platform currentPlatform);
    void setActivePlatforms(string activePlatforms);
    void setPlatformTransversalVelocity(Vector2 platformTransversalVelocity);
}

/// <summary>
/// Player controllers must also implement the three inherited platform setters, plus two calls that
/// switch between normal and ladder maximum transversal velocity.
/// </summary>
public interface IPlayerController : IController {
  void useNormalMaxTransversalVelocity();
  void useLadderMaxTransversalVelocity();
}
