/*
 * Walks a 2D character along platforms placed around the world origin, with gravity pulling toward
 * the origin when LevelManager.gravityDirToggle is 1 and away from it when it is -1. Collision
 * callbacks record the current platform and its outer or inner edge points. Update then checks
 * grounding and either moves on to a connected platform or turns back when the target edge is
 * reached or lies behind. FixedUpdate recomputes gravity and the sideways walking direction,
 * applies forces and fixes the speed. Flip sets hasFlipped, which the next FixedUpdate consumes to
 * cancel the old momentum.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class WalkingNPC : NPCController, IController {

  // For left-right input
  protected float sideways;

  // Components
  protected Rigidbody2D charRigidbody;
  protected Collider2D charCollider;
  public float maxForce = 35.0f;    // Force for Movement
  public float maxTransversalVelocity;
  public float maxNormalTransversalVelocity;
  public float maxLadderTransversalVelocity;

  // Vectors
  public Vector2 transversalVelocity;
  public Vector2 radialVelocity;
  public Vector2 platformTransversalVelocity;

  // Directional flags
  public bool lookingClockwise;
  protected RaycastHit2D hit;

  // Ground/edge proximity variables
  public Transform groundedCheck;
  public float groundedCheckDistance = 0.5f;
  protected float footDistance;                 // Half the character's height
  public bool grounded;
  /// <summary>
  /// When the feet come within this distance of edgeToReach, Update switches platform or turns
  /// around.
  /// </summary>
  public float edgeProximityDistance;

  // Gravity variables
  public bool gravityOn;
  public Vector2 localGravityDir;
  public Vector2 localGravity;
  public Vector2 right;
  public float gravityForce;

  // Platform variables
  public Platform currentPlatform;
  public Vector2 clockwiseEdge;
  public Vector2 anticlockwiseEdge;
  public Vector2 edgeToReach;
  public bool targetIsClockwise;
  /// <summary>
  /// Set by Flip and cleared by the next FixedUpdate after it zeroes the velocity.
  /// </summary>
  protected bool hasFlipped;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        charRigidbody = GetComponent<Rigidbody2D>();
        // Only a CircleCollider2D is looked up, so with any other collider shape this stays null.
        charCollider = GetComponent<CircleCollider2D>();
    }

    protected virtual void Start()
    {
        // With inverted gravity the sprite starts mirrored; lookingClockwise is not toggled here,
        // unlike in Flip.
        if (LevelManager.gravityDirToggle == -1)
        {
            var scale = this.transform.localScale;
            scale.x *= -1.0f;
            this.transform.localScale = scale;
        }
        setRotation();
        // The length of the feet offset from the centre serves as the half height.
        footDistance = groundedCheck.localPosition.magnitude;
    }

  public void setRotation() { 
    // Apply rotation so the character will be "upright" on whatever surface they're on
    if (LevelManager.gravityDirToggle == 1) {
      // Atan2(x, y) is the angle of the position measured clockwise from +y; negating it turns
      // local up away from the origin, e.g. at (1,0) the angle is 90 and the rotation is -90, so
      // up points along +x.
      transform.rotation = Quaternion.Euler(0.0f, 0.0f, -Mathf.Atan2(transform.position.x, transform.position.y) * 180 / Mathf.PI);
    }
    else {
      // The extra 180 turns local up toward the origin instead, e.g. at (1,0) the rotation is
      // -270, so up points along -x.
      transform.rotation = Quaternion.Euler(0.0f, 0.0f, -((Mathf.Atan2(transform.position.x, transform.position.y) * 180 / Mathf.PI) + 180));
    }      
  }

  public void setCurrentPlatform(Platform currentPlatform) { 
    this.currentPlatform = currentPlatform;
  }

  public void setPlatformTransversalVelocity(Vector2 platformTransversalVelocity) { 
    this.platformTransversalVelocity = platformTransversalVelocity;
  }

  /// <summary>
  /// The z of a×b is a.x*b.y - a.y*b.x; it is negative when b lies clockwise of a, e.g. a (0,1), b
  /// (1,0) gives -1 and returns true. Collinear points count as anticlockwise.
  /// </summary>
  protected bool clockwise (Vector2 a, Vector2 b) {
    float direction = Mathf.Sign(Vector3.Cross(a, b).z);
    if (direction >= 0.0f)
      return false;   
    else
      return true;
  }

    public void Flip()
    {
        var scale = this.transform.localScale;
        scale.x *= -1.0f;
        this.transform.localScale = scale;
        lookingClockwise = !lookingClockwise;
        hasFlipped = true;
    }

  /// <summary>
  /// Does nothing without a current platform; the edge to reach follows the facing direction.
  /// </summary>
  public void updateCollisionEdges() {
    if (currentPlatform != null) {
      // Updating that platform's edge coordinates
      if (LevelManager.gravityDirToggle == 1) {
        clockwiseEdge = currentPlatform.outerClockwisePoint;
        anticlockwiseEdge = currentPlatform.outerAnticlockwisePoint;
      }
      else {
        clockwiseEdge = currentPlatform.innerClockwisePoint;
        anticlockwiseEdge = currentPlatform.innerAnticlockwisePoint;              
      }

      // Determine which edge to head towards
      if (lookingClockwise) {
        edgeToReach = clockwiseEdge;
      }
      else {
        edgeToReach = anticlockwiseEdge;
      }
    }
  }

  // Calculates radial and transversal velocity components relative to gravity
  protected void calculateComponentVelocities() {
    float cosTheta = 0.0f;
    if (charRigidbody.velocity.magnitude > 0) {
      float theta = 0.0f;
      cosTheta = Vector2.Dot( charRigidbody.velocity.normalized, localGravityDir );
      
      // Rounding in the dot product of normalized vectors can exceed 1 by a little, which would
      // make Acos return NaN.
      cosTheta = Mathf.Clamp(cosTheta, -1.0f, 1.0f);
      
      theta = Mathf.Acos(cosTheta);

      if (float.IsNaN(theta))
      {
        Debug.Log("Oops! " + cosTheta);
      }
      radialVelocity = charRigidbody.velocity.magnitude * Mathf.Cos(theta) * localGravityDir;
      // Whatever the sign of cosTheta, radialVelocity ends up pointing against localGravityDir
      // with length |v|·|cosTheta|.
      if (cosTheta >= 0) 
        radialVelocity = -radialVelocity;  

      // Only the magnitude |v|·sin(theta) is kept; the direction is set just below.
      transversalVelocity = charRigidbody.velocity.magnitude * Mathf.Sin(theta) * localGravityDir;
      
      // Need to make sure transversalVelocity has the correct sign
      Vector2 localPos = transform.position;
      Vector2 overshoot = (Vector2) transform.position + charRigidbody.velocity;
      // The sign of the cross product of the position and the position plus velocity tells which
      // way the motion turns around the origin, e.g. at (0,5) moving (1,0) the z is -5, so the
      // result is right times the magnitude.
      float direction = Mathf.Sign(Vector3.Cross(localPos, overshoot).z);

      if (direction >= 0.0f)
        transversalVelocity = -right * transversalVelocity.magnitude;   
      else
        transversalVelocity = right * transversalVelocity.magnitude;  
    }
    else {
      radialVelocity = Vector2.zero;
      transversalVelocity = Vector2.zero;
    }
  }
        
        protected float distanceToEdge(){
      // Measured from the feet, not the body centre.
      return Vector2.Distance(groundedCheck.position, edgeToReach);
  }
  
  protected virtual void updateGrounded() {
    // The check runs groundedCheckDistance from the feet along the current gravity direction.
    Vector2 end = new Vector2(groundedCheck.position.x + (localGravityDir.x * groundedCheckDistance), groundedCheck.position.y + (localGravityDir.y * groundedCheckDistance));
    Debug.DrawLine(groundedCheck.position, end, Color.white);
    grounded = Physics2D.Linecast(groundedCheck.position, end, 1 << LayerMask.NameToLayer(activePlatforms));
  }

  public virtual void Update()
  {  

    // A parent is set when standing on a platform tagged Moving Platform, so its edges move and
    // are refreshed each frame.
    if (transform.parent != null) {
      updateCollisionEdges();
    }
    
    updateGrounded();

    // Ensure the direction of travel is towards the edge of the platform
    targetIsClockwise = clockwise(transform.position, edgeToReach);

    // Change direction of travel if necessary
    float distanceToEdge = this.distanceToEdge();

    // Acts when the target edge lies on the side opposite the facing direction or is already
    // within edgeProximityDistance.
    if (targetIsClockwise != lookingClockwise || distanceToEdge < edgeProximityDistance) {
      if (currentPlatform != null) {
        // If you're going clockwise, the edge has been reached, and there's a clockwise connected platform then switch to that one
        if (lookingClockwise && currentPlatform.connectedClockwise != null) {
          Debug.Log("Switch to clockwise connected platform");
          currentPlatform = currentPlatform.connectedClockwise;

          // Update the platform's edge coordinates
          if (LevelManager.gravityDirToggle == 1) {
            clockwiseEdge = currentPlatform.outerClockwisePoint;
            anticlockwiseEdge = currentPlatform.outerAnticlockwisePoint;
          }
          else {
            clockwiseEdge = currentPlatform.innerClockwisePoint;
            anticlockwiseEdge = currentPlatform.innerAnticlockwisePoint;              
          }

          edgeToReach = clockwiseEdge;
        }
              
        else if (!lookingClockwise && currentPlatform.connectedAnticlockwise != null) {
          Debug.Log("Switch to anticlockwise connected platform");
          currentPlatform = currentPlatform.connectedAnticlockwise;     
          
          // Update the platform's edge coordinates
          if (LevelManager.gravityDirToggle == 1) {
            clockwiseEdge = currentPlatform.outerClockwisePoint;
            anticlockwiseEdge = currentPlatform.outerAnticlockwisePoint;
          }
          else {
            clockwiseEdge = currentPlatform.innerClockwisePoint;
            anticlockwiseEdge = currentPlatform.innerAnticlockwisePoint;              
          }

          edgeToReach = anticlockwiseEdge;
        }
        else {
          // With no connected platform ahead, the character turns around and aims for the other
          // edge; Unity's Vector2 equality is approximate, so a target close to clockwiseEdge
          // counts as equal to it.
          Flip();
          if (edgeToReach == clockwiseEdge) {              
            edgeToReach = anticlockwiseEdge;
          }
          else {
            edgeToReach = clockwiseEdge;
          }
        }
      }
    }
    // Rotation is redone every frame because "upright" depends on the current position around the
    // origin.
    setRotation();
  }

  private void FixedUpdate()
    {

      // Points toward the origin when the toggle is 1 and away from it when it is -1; the z of the
      // position is dropped.
      localGravityDir = -transform.position.normalized * LevelManager.gravityDirToggle;
      localGravity = localGravityDir * gravityForce;

      if (LevelManager.gravityDirToggle == -1) {
        // shenanigans
        right = new Vector2(-localGravity.y, localGravity.x).normalized * Mathf.Sign(this.transform.localScale.x);
      }
      else {
        // Perpendicular to gravity and signed by the facing, e.g. at (0,5) with a positive x scale
        // it gives (-1,0).
        right = new Vector2(localGravity.y, -localGravity.x).normalized * Mathf.Sign(this.transform.localScale.x);
      }
      Vector2 rightEnd = new Vector2(transform.position.x + (right.x * 2.5f), transform.position.y + (right.y * 2.5f));
      Debug.DrawLine(transform.position, rightEnd, Color.cyan);

      // Zeroing the velocity once after a flip stops the old momentum from carrying the character
      // the wrong way.
      if (hasFlipped) {
        charRigidbody.velocity = Vector2.zero;
        charRigidbody.angularVelocity = 0.0f;
        hasFlipped = false;
      }

        if (gravityOn) { 
          charRigidbody.AddForce(localGravity);
          Vector3 gravityEnd = new Vector3(transform.position.x + localGravity.x, transform.position.y + localGravity.y, 0.0f);
          Debug.DrawLine(transform.position, gravityEnd, Color.red);
        }

      if (grounded) {
        // Forces added here are applied during the physics step, so the velocity rescaled below
        // does not yet include this force.
        charRigidbody.AddForce(right * maxForce);
    
        calculateComponentVelocities();
        // Keeps the current direction but sets the speed to exactly maxTransversalVelocity; a zero
        // velocity stays zero.
        charRigidbody.velocity = charRigidbody.velocity.normalized * maxTransversalVelocity;
      }

        Vector3 velEnd = new Vector3(transform.position.x + charRigidbody.velocity.x, transform.position.y + charRigidbody.velocity.y, 0.0f);
        Debug.DrawLine(transform.position, velEnd, Color.green);

      // Checks if animator has been assigned before trying to set the speed parameter
      if (animator != null)
        animator.SetFloat("speed", Mathf.Abs(charRigidbody.velocity.magnitude) / Time.fixedDeltaTime);
    }

  /// <summary>
  /// The Platform component is read from the collided object's parent, and the character becomes a
  /// child of the collider on moving platforms so that it rides along.
  /// </summary>
  protected virtual void OnCollisionEnter2D(Collision2D other) {   
    if (other.collider.tag.StartsWith("Platform")) {
      currentPlatform = other.transform.parent.GetComponent<Platform>();
      if (other.collider.transform.parent.tag == "Moving Platform") {
        transform.parent = other.collider.transform;
      }
      // Update this platform's edge coordinates
      if (LevelManager.gravityDirToggle == 1) {
        Debug.Log(gameObject.name + " has collided with upper surface of " + currentPlatform.gameObject.name);
        clockwiseEdge = currentPlatform.outerClockwisePoint;
        anticlockwiseEdge = currentPlatform.outerAnticlockwisePoint;
      }
      else {
        Debug.Log(gameObject.name + " has collided with lower surface of " + currentPlatform.gameObject.name);
        clockwiseEdge = currentPlatform.innerClockwisePoint;
        anticlockwiseEdge = currentPlatform.innerAnticlockwisePoint;              
      }

      if (lookingClockwise) {
        Debug.Log(gameObject.name + " is heading for the clockwise edge of the surface");
        edgeToReach = clockwiseEdge;
      }
      else {
        Debug.Log(gameObject.name + " is heading for the anticlockwise edge of the surface");
        edgeToReach = anticlockwiseEdge;
      } 
    }          
  }

  /// <summary>
  /// Leaving a platform clears it, and on moving platforms also detaches the character and resets
  /// the inherited platform velocity.
  /// </summary>
  private void OnCollisionExit2D(Collision2D other) { 
    if (other.collider.tag.StartsWith("Platform")) {
      if (other.collider.transform.parent.tag == "Moving Platform") {
        transform.parent = null;
        setPlatformTransversalVelocity(Vector2.zero);
      }
      setCurrentPlatform(null);
    }
  }

  private void OnCollisionStay2D(Collision2D other) {
    // Recovers the current platform if an exit cleared it while contact with a platform collider
    // continues.
    if (other.collider.tag.StartsWith("Platform") && currentPlatform == null) {
      currentPlatform = other.transform.parent.GetComponent<Platform>();
    }
    // If the platform is moving, take over its transversal velocity
    if (other.collider.tag.StartsWith("Platform") && other.collider.transform.parent.tag == "Moving Platform") {
      // The moving platform's components are recomputed first so that the velocity copied is
      // current.
      other.transform.parent.GetComponent<MovingPlatform>().calculateComponentVelocities();
      setPlatformTransversalVelocity(other.transform.parent.GetComponent<MovingPlatform>().getTransversalVelocity());
    }
  }

  private void OnDrawGizmos() {
    // Icons appear only once a target edge has been set; each is drawn 0.5 above its point in
    // world y.
    if (edgeToReach != Vector2.zero) {
      Gizmos.DrawIcon(new Vector2(clockwiseEdge.x, clockwiseEdge.y + 0.5f), "Edge Point Red.png", true);
      Gizmos.DrawIcon(new Vector2(anticlockwiseEdge.x, anticlockwiseEdge.y + 0.5f), "Edge Point Green.png", true);
      Gizmos.DrawIcon(new Vector2(edgeToReach.x, edgeToReach.y + 0.5f), "Edge Point Pink.png", true);
    }
  }
}
