/*
 * Shows the logo scene for showTime seconds, then loads sceneToload. A touch that begins on any
 * collider within 500 units loads it early.
 */
using UnityEngine;
using System.Collections;

public class LogoSceneManager : MonoBehaviour {
	public string sceneToload;
	public float showTime=5.5f;
	private Ray ray;
	private RaycastHit hit;
	private Touch touch;
	private float rayCastLength = 500;
	void Start () {
		// Started by name, so it can also be stopped by name.
		StartCoroutine ("waitAndLoad");
	}
	
	void Update () {

		if(Input.touchCount > 0) {

			// Only the first touch is read.
			touch = Input.GetTouch(0);

			if(touch.phase == TouchPhase.Began) {

				ray = Camera.main.ScreenPointToRay(touch.position);
				if(Physics.Raycast(ray,out hit,rayCastLength)) {

					if(hit.collider.gameObject) {

						Application.LoadLevel(sceneToload);
					}
				}
			}
		}	
	}

	private IEnumerator waitAndLoad() {

		yield return new WaitForSeconds(showTime);
		Application.LoadLevel(sceneToload);
	}


}
