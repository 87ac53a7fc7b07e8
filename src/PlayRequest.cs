using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty behaviour. Start and Update do nothing.
/// </summary>
public class PlayRequest : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
