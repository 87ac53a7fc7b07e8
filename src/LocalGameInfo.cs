/*
 * Holds a camera prefab and the local role. CreateMainCam spawns the camera at the origin and
 * returns it, and CreateInfoPanel hides the panel of the other role.
 */
using UnityEngine;

public class LocalGameInfo : MonoBehaviour
{
  public GameObject camPrefab;
  public bool isDefender;
  // Start is called before the first frame update

  void Start()
    {

    }

    void Update()
    {
        
    }


    public GameObject CreateMainCam() {
    	GameObject mainCam = Instantiate(camPrefab, Vector3.zero,Quaternion.identity);

			return mainCam;
    }

    public void CreateInfoPanel(){
      // Attackers hide the object named "Defender" and defenders hide "Attacker". Find only sees
      // active objects, so calling this a second time finds nothing and throws.
      if (!isDefender){
        GameObject defenderPanel = GameObject.Find("Defender");
        defenderPanel.SetActive(false);
      }else{
        GameObject attackerPanel = GameObject.Find("Attacker");
        attackerPanel.SetActive(false);
      }

      

    }

   
}
