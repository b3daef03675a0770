/*
 * Turns a 0 to 1 UI slider into a control reading -1 to 1. It is flagged as interacting while the
 * pointer is down and snaps back to 0 on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HeightSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	private bool interracting = false;
	public Slider slider;
	public float Value{
		get{
			return (slider.value-0.5f) * 2;
		}
		set{
			// Example: 0.5 maps to 0.75; values beyond ±1 clamp to the slider ends.
			slider.value = Mathf.Clamp(value / 2 + 0.5f,0,1);
		}
	}

	public bool Interracting{get {return interracting;}}
	public void OnPointerDown (PointerEventData eventData)
	{
		interracting = true;
	}
	
	public void OnPointerUp (PointerEventData eventData)
	{
		interracting = false;
		Value = 0;
	}
}
