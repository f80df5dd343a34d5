/*
 * Turns on each object in ObjectList one at a time, spaced evenly over 3.05 seconds, then hides
 * StartPanel.
 */
using UnityEngine;
using System.Collections;

public class AsynchronousLoading : MonoBehaviour {

	public GameObject[] ObjectList;
	public GameObject StartPanel;
	private float timer;
	private float animTime = 3.05f;

	void Start () {
		// With 5 objects, each step waits 3.05 / 5 = 0.61 seconds.
		timer = animTime/ObjectList.Length;
		StartCoroutine(AsynchronousCoroutine());
	}

	IEnumerator AsynchronousCoroutine() {

		for(int i=0;i<ObjectList.Length;i++) {
			yield return new WaitForSeconds(timer);
			ObjectList[i].SetActive(true);
		}

		StartPanel.SetActive(false);
	}
}
