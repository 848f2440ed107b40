/*
 * Moves a 2D character whose gravity points along the line to the world origin, so it walks and
 * jumps around that centre. Update reads input and casts a short ground line, turning jump presses
 * into a pending flag. FixedUpdate consumes that flag, splits the velocity into radial and
 * transversal parts, and then applies sideways, jump, climb and gravity forces. Ladder triggers
 * and a Timer component drive canClimb and jumpedOffLadder. Platform collisions parent the
 * character to moving platforms and feed their speed into the sideways speed caps.
 */
using System;
using UnityEngine;

public class PlayerController : MonoBehaviour, IPlayerController
{
    /// <summary>
    /// Reset and stopped while inside a ladder trigger, and restarted on leaving it.
    /// </summary>
    protected Timer timer;

    protected float sideways;
    protected Rigidbody2D charRigidbody;
    /// <summary>
    /// Set by Update on a jump press and cleared by FixedUpdate once the jump force is applied, so
    /// input from the frame loop reaches the physics step.
    /// </summary>
    protected bool jump;
    public bool hasJumped;
    public bool canDoubleJump;
    public bool canClimb;
    public bool isClimbing;
    /// <summary>
    /// True from a jump off a ladder until the character is grounded or the ladder timer runs out;
    /// while it is true the ladder trigger does not set canClimb again.
    /// </summary>
    public bool jumpedOffLadder;

    /// <summary>
    /// Current sideways speed cap, set from the normal or ladder base plus the platform speed at
    /// the time of the call.
    /// </summary>
    public float maxTransversalVelocity;
    public float maxNormalTransversalVelocity;
    public float maxLadderTransversalVelocity;
    public float climbForce = 2.5f;
    public float maxAngularVelocity = 5f;
    public float maxVelocity = 5f;
    public float angularDrag = 0.5f;
    public float maxForce = 35f;
    public float jumpForce = 15f;
    public float groundedCheckDistance = 0.5f;

    public Vector2 transversalVelocity;
    public Vector2 radialVelocity;
    public Vector2 platformTransversalVelocity;

    private bool clockwise = false;

    protected RaycastHit2D hit;
    public Transform groundedCheck;
    protected float footDistance;
    public bool grounded;
    public bool gravityOn;
    /// <summary>
    /// Recomputed each physics step and zero until the first FixedUpdate, so any ground cast before
    /// then has zero length.
    /// </summary>
    public Vector2 localGravityDir;
    public Vector2 localGravity;
    public Vector2 right;
    public float gravityForce;

    protected Vector2 prevPos;
    protected Vector3 deltaV;

    /// <summary>
    /// Layer name tested by the ground linecast along with the Core layer.
    /// </summary>
    public String activePlatforms;
    public Platform currentPlatform;

    protected Timer ladderJumpTimer;

    protected int gemsCollected;

    private void Awake()
    {
        timer = GetComponent<Timer>();

        charRigidbody = GetComponent<Rigidbody2D>();
        charRigidbody.angularDrag = angularDrag;

        // GetComponent returns the first Timer on this object, so this is the same component as
        // timer: the ladder triggers start it, and Update reads it to end jumpedOffLadder.
        ladderJumpTimer = GetComponent<Timer>();
    }

    private void Start()
    {
        // Distance of the foot probe from the body centre, reused each physics step to put the
        // probe back on the radial line.
        footDistance = groundedCheck.localPosition.magnitude;

        prevPos = transform.position;

        maxTransversalVelocity = maxNormalTransversalVelocity + platformTransversalVelocity.magnitude;
    }

    public void setCurrentPlatform(Platform currentPlatform)
    {
        this.currentPlatform = currentPlatform;
    }

    public void setActivePlatforms(String activePlatforms)
    {
        this.activePlatforms = activePlatforms;
    }

    public void addGem()
    {
        gemsCollected += 1;
    }

    public void useNormalMaxTransversalVelocity()
    {
        // The sum is taken at call time, so a later platform speed change only counts here after
        // this method or useLadderMaxTransversalVelocity is called again.
        maxTransversalVelocity = maxNormalTransversalVelocity + platformTransversalVelocity.magnitude;
    }

    public void useLadderMaxTransversalVelocity()
    {
        maxTransversalVelocity = maxLadderTransversalVelocity + platformTransversalVelocity.magnitude;
    }

    public void setPlatformTransversalVelocity(Vector2 platformTransversalVelocity)
    {
        this.platformTransversalVelocity = platformTransversalVelocity;
    }

    private void Update()
    {
        // The probe ends groundedCheckDistance from the foot point, in the gravity direction.
        Vector2 endLine = new Vector2(groundedCheck.position.x + localGravityDir.x * groundedCheckDistance, groundedCheck.position.y + localGravityDir.y * groundedCheckDistance);

        grounded = Physics2D.Linecast(groundedCheck.position,  endLine, 1 << LayerMask.NameToLayer(activePlatforms) | 1 << LayerMask.NameToLayer("Core"));

        // Touching ground or a ladder clears hasJumped, which re-enables the climbing block in
        // FixedUpdate.
        if (grounded || canClimb) hasJumped = false;

        // Ends the ladder lockout either on landing or once the timer started on leaving the
        // ladder has run out.
        if((grounded && jumpedOffLadder) || (ladderJumpTimer.isRunning() && ladderJumpTimer.hasReachedMaxTime()))
        {
            jumpedOffLadder = false;
            ladderJumpTimer.resetTimer();
            ladderJumpTimer.stopTimer();
        }

        if (Input.GetButtonDown("Jump"))
        {
            if (grounded || canClimb)
            {
                canDoubleJump = true;
                jump = true;

                // Jumping from a ladder releases it and blocks regrabbing until the lockout ends.
                if (canClimb)
                {
                    jumpedOffLadder = true;
                    canClimb = false;
                    hasJumped = true;
                }
            }
            else if (canDoubleJump)
            {
                // The first air press uses this up; only a jump from ground or ladder sets it
                // again.
                canDoubleJump = false;
                jump = true;
            }
        }

        sideways = Input.GetAxis("Horizontal");
    }

    private void FixedUpdate()
    {
        //Compute localised gravity
        localGravityDir = -transform.position.normalized * LevelManager.gravityDirToggle;
        // With the character at (0,10) and a toggle of 1, localGravityDir is (0,-1) and right
        // comes out as (1,0), the clockwise direction round the origin; a gravityForce of zero
        // leaves right as zero.
        localGravity = localGravityDir * gravityForce;

        //Compute local sideways / transversal velocity direction
        right = new Vector2(-localGravity.y, localGravity.x).normalized * LevelManager.gravityDirToggle;

        float radialDot = 0; // Dot product of the velocity direction and the gravity direction

        // Compute transversal / sideways velocity and radial velocity vectors
        if (charRigidbody.velocity.magnitude > 0)
        {
            float angleRad = 0;
            radialDot = Vector2.Dot(charRigidbody.velocity.normalized, localGravityDir);
            // Clamping stops rounding error from pushing the dot past ±1, where Acos would return
            // NaN.
            radialDot = Mathf.Clamp(radialDot, -1, 1);
            angleRad = Mathf.Acos(radialDot);

            if (float.IsNaN(angleRad))
            {
                Debug.Log("Oops! " + radialDot);
            }

            // This projection is flipped below so that it points away from gravity in both cases:
            // velocity (0,-3) with gravity (0,-1) and velocity (0,3) both give (0,3), so only its
            // magnitude carries the radial speed.
            radialVelocity = charRigidbody.velocity.magnitude * Mathf.Cos(angleRad) * localGravityDir;

            if(radialDot >= 0)
            {
                radialVelocity = -radialVelocity;
            }

            // The sine of an angle in 0..π is never negative, so this is the perpendicular speed;
            // its direction is replaced below.
            transversalVelocity = charRigidbody.velocity.magnitude * Mathf.Sin(angleRad) * localGravityDir;

            // Determine the direction of travel around the origin
            Vector2 src = transform.position;
            Vector2 dest = (Vector2)transform.position + charRigidbody.velocity;
            // Cross(src, src+v) equals Cross(src, v), so its sign is the sense of rotation about
            // the origin: at (0,10) moving at (1,0) it gives -10, clockwise, and
            // transversalVelocity becomes +right.
            float direction = Mathf.Sign(Vector3.Cross(src, dest).z);


            if (direction >= 0)
            {
                transversalVelocity = -right * transversalVelocity.magnitude;
                clockwise = false;
            }
            else
            {
                transversalVelocity = right * transversalVelocity.magnitude;
                clockwise = true;
            }
        }
        else
        {
            radialVelocity = Vector2.zero;
            transversalVelocity = Vector2.zero;
        }

        //Only permit velocities within allowed sideways velocity
        if (transform.parent == null)
        {
            // The check uses speed only, so at the cap sideways input in either direction adds no
            // force.
            if (transversalVelocity.magnitude < maxTransversalVelocity + platformTransversalVelocity.magnitude)
            {
                charRigidbody.AddForce(sideways * right * maxForce);
            }
        }
        else
        {
            // Only a parent whose tag starts with Platform gives sideways control, and the
            // MovingPlatform is found on its parent, matching how OnCollisionEnter2D parents the
            // character to the platform's collider.
            GameObject parent = transform.parent.gameObject;
            if (parent.tag.StartsWith("Platform"))
            {
                MovingPlatform mp = parent.transform.parent.GetComponent<MovingPlatform>();

                // Moving with the platform, its speed is allowed on top of the cap; moving against
                // it, the platform's speed is subtracted from the player's before the compare.
                if (clockwise == mp.clockwise)
                {
                    if (transversalVelocity.magnitude < maxTransversalVelocity + platformTransversalVelocity.magnitude)
                    {
                        charRigidbody.AddForce(sideways * right * maxForce);
                    }
                }
                else
                {
                    if(transversalVelocity.magnitude - platformTransversalVelocity.magnitude < maxTransversalVelocity)
                    {
                        charRigidbody.AddForce(sideways * right * maxForce);
                    }
                }
            }
        }

        //Constrain angular velocity
        if(transform.parent == null)
        {
            if (Mathf.Abs(charRigidbody.angularVelocity) > maxAngularVelocity)
            {
                charRigidbody.angularVelocity = Mathf.Clamp(charRigidbody.angularVelocity, -maxAngularVelocity, maxAngularVelocity);
            }
        }
        else
        {
            // While the character rides a platform, the spin limit is ten times looser.
            if (Mathf.Abs(charRigidbody.angularVelocity) > maxAngularVelocity * 10)
            {
                charRigidbody.angularVelocity = Mathf.Clamp(charRigidbody.angularVelocity, -maxAngularVelocity * 10, maxAngularVelocity * 10);
            }
        }

        //Apply jump
        if (jump)
        {
            if (charRigidbody.velocity.magnitude > 0)
            {
                // Force divided by fixedDeltaTime acts over one step like an impulse. For a body
                // of mass 1 falling at 4 with a step of 0.02, a force of 200 outward removes those
                // 4 units of radial speed. When moving outward the force points along gravity
                // instead, so the jump starts from no radial speed.
                if (radialDot > 0)
                {
                    charRigidbody.AddForce(-localGravityDir * (radialVelocity.magnitude / Time.fixedDeltaTime));
                }
                else
                {
                    charRigidbody.AddForce(localGravityDir * (radialVelocity.magnitude / Time.fixedDeltaTime));
                }
            }

            charRigidbody.AddForce(-localGravityDir * jumpForce);
            jump = false;
            hasJumped = true;
        }

        if (!hasJumped)
        {
            if (canClimb)
            {
                if (!grounded)
                {
                    // This is equal and opposite to the gravity force added below when gravityOn
                    // is set, so an airborne climber does not fall.
                    charRigidbody.AddForce(-localGravityDir * gravityForce);
                }

                if (!jumpedOffLadder)
                {
                    float y = Input.GetAxis("Vertical");

                    if (y != 0)
                    {
                        isClimbing = true;
                    }
                    else
                    {
                        isClimbing = false;
                    }

                    if (isClimbing)
                    {
                        // Climbing sets the velocity directly: climbForce outward for positive
                        // vertical input and inward for negative.
                        charRigidbody.velocity = -localGravityDir * Mathf.Sign(y) * climbForce;
                    }
                    else
                    {
                        if (!grounded)
                        {
                            if (sideways != 0)
                            {
                                // Keeps only the sideways part, dropping radial motion so the
                                // character holds its distance from the origin on the ladder.
                                charRigidbody.velocity = transversalVelocity;
                            }
                            else
                            {
                                charRigidbody.velocity = Vector2.zero;
                            }
                        }
                    }
                }
            }
            else
            {
                isClimbing = false;
            }
        }
        
        //Apply gravity
        if (gravityOn)
        {
            charRigidbody.AddForce(localGravity);
        }

        //Update position of ground check
        float distanceFactor = (transform.position.magnitude - footDistance * (int)LevelManager.gravityDirToggle) / transform.position.magnitude;
        // The factor moves the probe footDistance toward the origin along the radial line: at
        // (0,10) with footDistance 0.5 and a toggle of 1 it is 0.95, giving (0,9.5).
        groundedCheck.position = new Vector2(transform.position.x * distanceFactor, transform.position.y * distanceFactor);

        //Ensure transversal velocity doesn't exceed max velocity
        if (transversalVelocity.magnitude > maxTransversalVelocity + platformTransversalVelocity.magnitude)
        {
            // transversalVelocity was measured at the start of this step, and the whole velocity,
            // radial part included, is scaled: a cap of 5 against a speed of 10 halves it.
            float scalar = (maxTransversalVelocity + platformTransversalVelocity.magnitude) / transversalVelocity.magnitude;
            charRigidbody.velocity = new Vector2(scalar * charRigidbody.velocity.x, scalar * charRigidbody.velocity.y);
        }
    }

    private void OnGUI()
    {
        // Debug overlay of the gem count and motion values, with the Rect origins stacking the
        // labels in rows.
        GUI.Label(new Rect(10, 10, 100, 20), "GEMS: " + gemsCollected);
        GUI.Label(new Rect(10, 130, 400, 20), "Sideways: " + sideways);
        GUI.Label(new Rect(10, 30, 400, 20), "Transversal: " + transversalVelocity + "   Mag: " + transversalVelocity.magnitude);
        GUI.Label(new Rect(10, 50, 400, 20), "Radial: " + radialVelocity + "   Mag: " + radialVelocity.magnitude);
        GUI.Label(new Rect(10, 70, 400, 20), "Trans+Plat: " + (transversalVelocity.magnitude + platformTransversalVelocity.magnitude));
        GUI.Label(new Rect(10, 90, 400, 20), "Pos: " + transform.position + "   Prev Pos: " + prevPos);
        GUI.Label(new Rect(10, 110, 400, 20), "Vel x: " + charRigidbody.velocity.x + "   y: " + charRigidbody.velocity.y + "   Mag: " + charRigidbody.velocity.magnitude);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "Ladder")
        {
            // This runs each physics step while the character overlaps a ladder, so the timer
            // stays reset and stopped until the character leaves.
            timer.resetTimer();
            timer.stopTimer();


            // During the ladder lockout the overlap does not restore climbing.
            if (!jumpedOffLadder)
            {
                canClimb = true;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Ladder")
        {
            timer.resetTimer();
            // Starting the timer on exit lets Update end jumpedOffLadder after its max time, even
            // without landing.
            timer.startTimer();

            canClimb = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if(other.collider.tag.StartsWith("Platform"))
        {
            if (other.collider.transform.parent.tag == "Moving Platform")
            {
                // Parenting to the collider makes the character move with the platform;
                // FixedUpdate treats any parented character as riding a platform.
                transform.parent = other.collider.transform;
            }

            setCurrentPlatform(other.transform.parent.GetComponent<Platform>());
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        if (other.collider.tag.StartsWith("Platform"))
        {
            if (other.collider.transform.parent.tag == "Moving Platform")
            {
                transform.parent = null;
                // Unparenting and zeroing the platform speed return the sideways caps to their
                // off-platform values.
                setPlatformTransversalVelocity(Vector2.zero);
            }

            // Clears only when the platform being left is the current one, so leaving an old
            // platform after touching a new one keeps the new one.
            if (currentPlatform == other.transform.parent.GetComponent<Platform>())
                setCurrentPlatform(null);
        }
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        if(other.collider.tag.StartsWith("Platform"))
            if(other.collider.transform.parent.tag == "Moving Platform")
            {
                // Each contact step refreshes the platform's velocity split and copies its
                // transversal part, which the sideways caps in FixedUpdate add on.
                other.transform.parent.GetComponent<MovingPlatform>().calculateComponentVelocities();
                setPlatformTransversalVelocity(other.transform.parent.GetComponent<MovingPlatform>().getTransversalVelocity());
            }
    }
}
