using UnityEngine;
using UnityEngine.SceneManagement; 

/// <summary>
/// This is an Orbit Script. It rotates about a target point and keeps the camera always centered on 
/// the target. An offset can be applied to the target to allow for different kinds of orbital cameras.
/// </summary>
public class Orbit : MonoBehaviour {

  public Transform player;
  private Transform oldPlayer;
  public float dist;
  public float turnSpeed = 4.0f;            // Speed of camera turning when mouse moves in along x axis
  private Vector3 offsetX;
  private float offsetY;

  private float lerpvar;

  void Start()
  {
      offsetX = new Vector3(0, 0, dist);
      offsetY = 4f;
      transform.position = player.position + offsetX;        // Set starting position
    transform.position += new Vector3(0,offsetY,0); //Set starting y position follower
      transform.LookAt(player.position);
    oldPlayer = player;
    lerpvar = 0f;
  }

  /// <summary>
  /// When the target changes, the game pauses and the camera glides from the old target to the new
  /// one using unscaled time, then resumes.
  /// </summary>
  void LateUpdate()
  {

    if(oldPlayer != player ){
      // Pausing sets deltaTime to zero, which is why the lerp advances with unscaledDeltaTime.
      Time.timeScale = 0f; //pause the game
      transform.position = Vector3.Lerp(oldPlayer.position,player.position, lerpvar) + offsetX; // Lerp from old to new smoothly to new user
      transform.position += new Vector3(0f,offsetY,0); //maintain same y axis position for the follow camera
      // At 0.5 per second the glide takes about two seconds to pass 0.99.
      lerpvar += Time.unscaledDeltaTime*.5f; //0.5f determines how fast the lerping will be between the two users
      if(lerpvar>0.99f){ //if lerping is all done, change to new user and set timer back to normal
        oldPlayer = player;
        Time.timeScale = 1f;
      }

      // Skips the orbit input while the camera is moving to the new target.
      return;
    }

      lerpvar = 0f; //not lerping so it stays as 0

      if (Input.GetMouseButton(1)){ //orbit camera with x and y movement
        offsetX = Quaternion.AngleAxis(Input.GetAxis("Mouse X") * turnSpeed, Vector3.up) * offsetX;
        // Height changes by a third of the mouse Y delta and is clamped to the range 0 to 4.
        offsetY += Input.GetAxis("Mouse Y")* (1f/3f);
        if (offsetY > 4f) {//Clamp camera Y angle position
          offsetY = 4f;
        } else if (offsetY < 0f) {
          offsetY = 0f;
        }
      }else{
        offsetX = Quaternion.AngleAxis((0), Vector3.up) * offsetX; //for SnapBack capabilities
        offsetY = offsetY;
      }

      // Follows oldPlayer, which equals player once no transition is running.
      transform.position = oldPlayer.position + offsetX;   // Can replace with just moving if following player (turn target into transform)
      transform.position += new Vector3(0,offsetY,0);
      transform.LookAt(oldPlayer.position + new Vector3(0, 2f, 0)); // Always Looks at target
  }
}
