/*
 * A pooled floating text that, once shown, drifts upward and turns to the camera each frame. It
 * holds full alpha, fades over the last fade_time seconds, and then returns itself to the Popup
 * pool.
 */
using UnityEngine;
using System.Collections;

public class InGamePopup : MonoBehaviour {


    public TextMesh text;

    public float TTL;
    public float fade_time = 1f;

    public float speed;

    Color color;
    float special_ttl;


    public void Show(Vector3 point, Color col, string val, float ttl = 0f)
    {
        gameObject.SetActive(true);

        transform.position = point;
        text.color = col;
        text.text = val;

        color = col;
        // Zero means use the default TTL, so a call cannot ask for a zero lifetime.
        special_ttl = ttl != 0 ? ttl : TTL;

        StartCoroutine("cr_Flash");

        text.GetComponent<Renderer>().sortingOrder = 10;
    }

    IEnumerator cr_Flash()
    {
        float ttl = 0f;
        Color cor = color;

        while (ttl < special_ttl)
        {
            yield return null;
            transform.LookAt(PlayerController.Instance.camera.transform);
            transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y + 180f, 0f);
            ttl += Time.deltaTime;
            transform.Translate(0f, speed * Time.deltaTime, 0f);


            // With ttl 3 and fade 1, alpha stays 1 until 2 seconds and is 0.5 at 2.5.
            cor.a = ttl < (special_ttl - fade_time) ? 1f : (special_ttl - ttl) / fade_time;
            text.color = cor;
        }

        MonoPull.Instance.Return(this.gameObject, "Popup");
    }
}
