using UnityEngine;

/// <summary>
/// Makes an NPC hop at random.
/// </summary>
public class NPCJump : MonoBehaviour {

    public float jumpForce;

    Rigidbody rb;
    Vector3 jump;

    // Use this for initialization
    void Start () {
        rb = GetComponent<Rigidbody>();
        jump = new Vector3(0.0f, jumpForce, 0.0f);
    }
	
	// Update is called once per frame
	void Update () {
        // Range(0, 100) gives 0 to 99, so above 50 is 49 of 100 cases: a jump on roughly half of
        // all frames, so the jump rate follows the frame rate.
        int i = Random.Range(0, 100);

        if (i > 50)
        {
            Jump();
        }
    }

    public void Jump()
    {
        rb.AddForce(jump, ForceMode.Impulse);
    }
}
