using UnityEngine;

public class MovingPlatform : Platform
{
    public bool clockwise = true;
    public float angularSpeed = 5f; // degrees per second about the centre

    protected Vector2 transversalVelocity;

    // Turns the platform, its surfaces and its edge points about the centre
    private void FixedUpdate()
    {
        float angle = (clockwise ? -angularSpeed : angularSpeed) * Time.fixedDeltaTime;
        transform.position = rotateAroundOrigin(transform.position, angle);
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle)) * transform.rotation;
        outerClockwisePoint = rotateAroundOrigin(outerClockwisePoint, angle);
        outerAnticlockwisePoint = rotateAroundOrigin(outerAnticlockwisePoint, angle);
        innerClockwisePoint = rotateAroundOrigin(innerClockwisePoint, angle);
        innerAnticlockwisePoint = rotateAroundOrigin(innerAnticlockwisePoint, angle);
    }

    // The platform's velocity along the ring where it stands now
    public void calculateComponentVelocities()
    {
        Vector2 position = transform.position;
        Vector2 anticlockwiseTangent = new Vector2(-position.y, position.x);
        transversalVelocity = anticlockwiseTangent * ((clockwise ? -angularSpeed : angularSpeed) * Mathf.PI / 180);
    }

    public Vector2 getTransversalVelocity()
    {
        return transversalVelocity;
    }
}
