/*
 * Moves the object toward the ground point under a left click, offset by -2 on z, at speed units
 * per second, and on a right click fires one of two animator triggers at random. Each frame it
 * flips the horizontal scale to face the target and feeds the animator the speed it actually
 * moved.
 */
using UnityEngine;

public class MouseController : MonoBehaviour
{

    public float speed = 5f;
    public LayerMask ground;
    private Vector3 targetPosition;
    private Animator animator;
    public bool lookRight = true;

    private void Start()
    {
        targetPosition = transform.position;
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray cameraRay = Camera.main.ScreenPointToRay(Input.mousePosition);

            // The ray reaches 8888 units and hits only the ground layers; a miss leaves the old
            // target in place.
            if (Physics.Raycast(cameraRay, out hit, 8888, ground))
                targetPosition = hit.point + new Vector3 (0,0, -2);
        }

        if (Input.GetMouseButtonDown(1)) {
            // Each trigger is picked about half the time.
            if (Random.Range(0f, 1f) > 0.5f)
                animator.SetTrigger("attack");
            else
                animator.SetTrigger("special");

        }

        if (targetPosition.x > transform.position.x && !lookRight)
            Flip();

        else if (targetPosition.x < transform.position.x && lookRight)
            Flip();

        Vector3 oldPosition = transform.position;

        transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);


        // The speed is measured from the real displacement, so it drops to zero once the target is
        // reached instead of staying at speed.
        animator.SetFloat("speed", (transform.position - oldPosition).magnitude / Time.deltaTime);

        Debug.Log((transform.position - oldPosition).magnitude / Time.deltaTime);
    }

    public void Flip()
    {
        var scale = this.transform.localScale;
        scale.x *= -1.0f;
        this.transform.localScale = scale;

        lookRight = !lookRight;
    }

}
