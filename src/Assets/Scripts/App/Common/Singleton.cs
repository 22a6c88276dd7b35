/*
 * Gives each MonoBehaviour subclass one shared instance. Instance finds an existing object of type
 * T or creates a GameObject for it, and Awake removes extra components and keeps root instances
 * across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace App.Common {
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

		protected static T _instance;

		protected Singleton() {
		}

		public static T Instance {
			get {
				if ( _instance == null ) {
					_instance = ( T )FindObjectOfType( typeof( T ) );
					if ( _instance == null ) {
						GameObject go = new GameObject( typeof( T ).Name );
						_instance = go.AddComponent<T>();
					}
				}
				return _instance;
			}
		}

		protected void Awake() {
			if ( this != Instance ) {
				Destroy( this );
			} else if(gameObject.transform.parent == null){
				DontDestroyOnLoad( gameObject );
			}
		}
	}
}
