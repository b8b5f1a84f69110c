/*
 * Exposes a held state: Pressed is true from pointer down until pointer up, as a public flag other
 * scripts can read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FixedButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {

	[HideInInspector]
	public bool Pressed;

	void Start () {
	
	}
	
	void Update () {
	
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		Pressed = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		Pressed = false;
	}
}
