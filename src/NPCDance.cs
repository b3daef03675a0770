/*
 * Each physics step, turns the object toward target by yaw only, at a rate of fixedDeltaTime ×
 * rotation_speed, and moves it forward at speed along local z. Key is not read here.
 */
using UnityEngine;


public class NPCDance: MonoBehaviour {

    public float speed;
    public float rotation_speed;
    private Quaternion target_rotation;
    public string Key;
    public Transform target;
    Transform myTransform;
    public Transform MyTransform {
        get {
            if (myTransform == null)
            {
                myTransform = GetComponent<Transform>();
            }
            return myTransform;
        }
    }
    void Start () {

	}

    void FixedUpdate() {
        
        // target must be set before the first physics step, because it is read every step.
        target_rotation = Quaternion.LookRotation(target.position - MyTransform.position);
        target_rotation = Quaternion.Euler(0, target_rotation.eulerAngles.y, 0);
        MyTransform.rotation = Quaternion.Slerp(MyTransform.rotation, target_rotation, Time.fixedDeltaTime * rotation_speed);
        MyTransform.rotation = Quaternion.Euler(0, MyTransform.eulerAngles.y, 0);
        float move_on = speed * Time.fixedDeltaTime;
        MyTransform.Translate(0, 0, move_on);

    }
}
