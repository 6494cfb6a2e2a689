/*
 * Drives the attached object from the keyboard each frame. A and D yaw it about the world up axis,
 * W and S move it along its forward vector, and Space and LeftShift move it along its up vector.
 * Every step is scaled by Time.deltaTime, so speed and rotationSpeed are per second.
 */
using UnityEngine;

public class PlayerControls : MonoBehaviour
{
    public float speed;
    public float rotationSpeed;

    private bool thirdPerson;

    public Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces any Animator assigned in the Inspector with the one on this object.
        animator = GetComponent<Animator>();

        // Places the object 120 units up with no rotation, overriding its scene position.
        transform.position = new Vector3(0, 2*60, 0);
        transform.rotation = Quaternion.identity;
     
        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        ProcessMovementInput();
    }

    private void ProcessMovementInput()
    {
        // The else-if chains mean D wins over A, W over S and Space over LeftShift when both keys
        // of a pair are held.
        if (Input.GetKey(KeyCode.D))
        {
            Vector3 rotBy = new Vector3(0, rotationSpeed * Time.deltaTime, 0);

            transform.eulerAngles += rotBy;
        }
        else if (Input.GetKey(KeyCode.A))
        {
            Vector3 rotBy = new Vector3(0, -rotationSpeed * Time.deltaTime, 0);

            transform.eulerAngles += rotBy;
        }

        if(Input.GetKey(KeyCode.W))
        {
            gameObject.transform.position += transform.forward * Time.deltaTime * speed;
        }
        else if (Input.GetKey(KeyCode.S))
        {
            gameObject.transform.position -= transform.forward * Time.deltaTime * speed;
        }

        if(Input.GetKey(KeyCode.Space))
        {
            gameObject.transform.position += transform.up * Time.deltaTime * speed;
        }
        else if (Input.GetKey(KeyCode.LeftShift))
        {
            gameObject.transform.position -= transform.up * Time.deltaTime * speed;
        }
    }

    public void SetThirdPerson(bool thirdPerson)
    {
        this.thirdPerson = thirdPerson;
    }
}
