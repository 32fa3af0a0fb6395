/*
 * Keeps a background strip of two child tiles under the scrolling camera. Start and each run entry
 * place it at the main camera's bottom-left viewport corner on z 0. While a run is in Play state,
 * FixedUpdate moves the strip forward by half a tile each time the assigned camera gets far enough
 * ahead.
 */
using UnityEngine;

namespace ObroVik
{
public class BackgroundController : TTBehaviour
{
	public Camera camera;
	private float bgTileWidth;

	void Start()
	{
		transform.position = Camera.main.ViewportToWorldPoint(Vector3.zero);
		transform.position = new Vector3(transform.position.x,transform.position.y,0);
		// The tile width is twice the first child's x scale, so a scale of 10 gives a width of 20.
		bgTileWidth = transform.GetChild(0).localScale.x * 2f;
	}

	public void ResetBackground()
	{
		transform.position = Camera.main.ViewportToWorldPoint(Vector3.zero);
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		transform.GetChild(0).gameObject.SetActive(dataHolder.generalData.showBG);
		transform.GetChild(1).gameObject.SetActive(dataHolder.generalData.showBG);
	}

	void FixedUpdate()
	{
		if(!IsPlaying())
			return;

		// With a width of 20, the strip moves 10 units right once the camera is more than 15 units
		// past the strip's origin.
		if (camera.transform.position.x > (transform.position.x + bgTileWidth*0.75f))
		{
			transform.position += new Vector3(bgTileWidth / 2, 0, 0);
		}
	}
	
	public override void OnRunEnter()
	{
		ResetBackground();
	}
}
}
