/*
 * A world-space bar of two sprites that turns to face the player's camera around the vertical
 * axis, scales its fill sprite to show a fraction, and fades both sprites in or out over
 * anim_time. Init must run before value is set, because it captures the fill transform and its
 * starting width.
 */
using UnityEngine;
using System.Collections;
public class HealthIndicator : MonoBehaviour {

    public SpriteRenderer sr_fill;
    public SpriteRenderer sr_back;

    Transform fill_trans;
    float base_x_scale;
    float x_scale;

    Vector3 tmp_vect = Vector3.one;

    /// <summary>
    /// This is a fraction of the starting width: 0.5 with a base x scale of 2 sets the fill to 1.
    /// The y and z scales are set to 1.
    /// </summary>
    public float value
    {
        get
        {
            return x_scale / base_x_scale;
        }
        set
        {
            x_scale = base_x_scale * value;
            tmp_vect.x = x_scale;
            fill_trans.localScale = tmp_vect;
        }
    }


    public float anim_time;

    bool inited;
    public void Init()
    {
        // Repeat calls keep the first captured width instead of treating an already shrunk bar as
        // full.
        if (inited)
            return;
        fill_trans = sr_fill.transform;

        base_x_scale = fill_trans.localScale.x;
        x_scale = base_x_scale;

        inited = true;
    }

    public void Update() {
        


        transform.LookAt(PlayerController.Instance.camera.transform);
        transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);

    }
    public void Show()
    {
        StartCoroutine("cr_Show");
    }

    public void Hide()
    {
        StartCoroutine("cr_Hide");
    }
    IEnumerator cr_Show() {
        Color col = Color.white;
        float ttl = 0f;
        while (ttl < anim_time)
        {
            yield return null;
            ttl += Time.deltaTime;
            col.a = ttl / anim_time;
            sr_back.color = col;
            sr_fill.color = col;
        }
    }

    IEnumerator cr_Hide()
    {
        Color col = Color.white;
        float ttl = anim_time;
        while (ttl > 0)
        {
            yield return null;
            ttl -= Time.deltaTime;
            col.a = ttl / anim_time;
            sr_back.color = col;
            sr_fill.color = col;
        }
    }


}
