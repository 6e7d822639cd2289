using UnityEngine;

namespace Soomla.Store.Example {
	/// <summary>
	/// Has no behaviour; attaching it changes nothing.
	/// </summary>
	public class IAPStoreSystem : MonoBehaviour {

		// Use this for initialization
		void Start () {
			
		}
		
		// Update is called once per frame
		void Update () {
			
		}
	}
	
}
