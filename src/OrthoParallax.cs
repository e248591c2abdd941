/*
 * Sets each background object's x to the main camera's x times its layer's speedOverCam, which
 * gives per-layer parallax. Init zeroes every background's x. Update then recomputes x each frame
 * and keeps y and z unchanged.
 */
using UnityEngine;

public class OrthoParallax : MonoBehaviour
{
	public static OrthoParallax instance;

	[System.Serializable]
	public struct BGLayer
	{
		public GameObject[] bgs;
		[Range(-1f, 1f)]
		public float speedOverCam;
	}

	Camera cam;

	public BGLayer[] BGLayers;

	float tempPosX;

	void Awake()
	{
		instance = this;
	}

	public void Init()
	{
		cam = Camera.main;

		foreach (var bglayer in BGLayers)
		{
			foreach (var bg in bglayer.bgs)
			{
				float posZ = bg.transform.position.z;
				float posY = bg.transform.position.y;
				Vector3 newPos = new Vector3(0, posY, posZ);
				bg.transform.position = newPos;
			}
		}
	}

	void Update()
	{
		if (cam == null)
		{
			cam = Camera.main;
		}

		foreach (var bglayer in BGLayers)
		{
			foreach (var bg in bglayer.bgs)
			{
				float posZ = bg.transform.position.z;
				float posY = bg.transform.position.y;
				// With speedOverCam 0.5 and the camera at x = 10, the layer sits at x = 5;
				// negative values move it against the camera.
				float posX = cam.transform.position.x * bglayer.speedOverCam;
				Vector3 newPos = new Vector3(posX, posY, posZ);
				bg.transform.position = newPos;
			}
		}
	}
}
