using UnityEngine;

namespace myNameSpace
{
		public class nameSpaceHolder : MonoBehaviour {
	
			// Use this for initialization
			void Start () {
		
			}
		
			// Update is called once per frame
			void Update () {
		
			}
		}
}
