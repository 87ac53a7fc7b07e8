/*
 * Free-fly camera that the F key toggles on and off. While on, each frame WASD moves it 0.1 units
 * along its own axes, Left Shift and Left Ctrl raise or lower it, and the mouse turns it.
 */
using UnityEngine;

public class CameraControllerA : MonoBehaviour
{
	private bool camEnabled;

	void Start()
	{
		camEnabled = false;
	}

	void Update()
	{
		if (camEnabled == true) {
			int x = 0;
			int z = 0;

			if (Input.GetKey (KeyCode.A)) {
				x--;
			}
			if (Input.GetKey (KeyCode.D)) {
				x++;
			}

			if (Input.GetKey (KeyCode.W)) {
				z++;
			}
			if (Input.GetKey (KeyCode.S)) {
				z--;
			}

			transform.Translate (Vector3.right * x * 0.1f);
			transform.Translate (Vector3.forward * z * 0.1f);
			if (Input.GetKey (KeyCode.LeftShift)) {
				transform.Translate (Vector3.up * 0.1f);
			}
			if (Input.GetKey (KeyCode.LeftControl)) {
				transform.Translate (-(Vector3.up) * 0.1f);
			}


			// Unity reports the x angle in 0 to 360, so looking up 10 degrees reads 350; v becomes
			// about -350, is shifted to 10, is clamped to ±90, and is written back negated.
			float h = Input.GetAxis ("Mouse X") + transform.localEulerAngles.y;
			float v = Input.GetAxis ("Mouse Y") - transform.localEulerAngles.x;

			if (v < -180.0f)
				v += 360.0f;
			v = Mathf.Clamp (v, -90.0f, 90.0f);

			transform.localEulerAngles = new Vector3 (-v, h, 0);
				
			// GetKeyDown is true only on the press frame, so one press flips the state once.
			if (Input.GetKeyDown (KeyCode.F)) {
				camEnabled = false;
			}
		} else {
			if (Input.GetKeyDown (KeyCode.F)) {
				camEnabled = true;
			}
		}
	}
}
