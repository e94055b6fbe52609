/*
 * In edit mode and play mode, each frame this keeps the object as its parent's last child and
 * detaches any child missing from myChildren.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SetAsLastScript : MonoBehaviour {

	[HideInInspector]
	public List<Transform> myChildren;

	void Update () {
		this.transform.SetAsLastSibling ();
		foreach (Transform t in this.transform) {
			bool found = false;
			for (int i = 0; i < myChildren.Count; i++) {
				if (t == myChildren [i]) {
					found = true;
					break;
				}
			}

			if (!found) {
				t.parent = null;
			}
		}
	}
}
