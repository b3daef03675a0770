/*
 * Show activates the object and plays its Flash animator state; AE_Hide deactivates it again.
 */
using UnityEngine;

public class DamagePopup : MonoBehaviour
{
    public Animator anim;

    public void Show()
    {
        gameObject.SetActive(true);
        anim.Play("Flash");
    }

    public void AE_Hide()
    {
        gameObject.SetActive(false);
    }
}
