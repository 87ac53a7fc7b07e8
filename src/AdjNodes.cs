using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdjNodes : MonoBehaviour
{
    public GameObject attacker;
    public List<GameObject> adjnodes;
    /// <summary>
    /// Static and assigned from outside. While it is null, Update does nothing.
    /// </summary>
    public static NodeCounter loc;
    public static Player player;


    // Start is called before the first frame update
    void Start()
    {
       
    }

    // Update is called once per frame
    void Update()
    {
        if( loc != null )
        {
            adjnodes = loc.GetComponent<NodeCounter>().adj;
            NodeText();
        }
    }

    void NodeText()
    {
        // Rebuilds the text every frame: one line per adjacent node with its crowd count, followed
        // by loc's own text.
        GetComponent<Text>().text = string.Empty;
        foreach(GameObject x in adjnodes)
        {
            // crowd guy count in node loc
            GetComponent<Text>().text += x.name + ": " + x.gameObject.GetComponent<NodeCounter>().totalnum + "\n";
        }
        GetComponent<Text>().text += loc.text.text;
    }
}
