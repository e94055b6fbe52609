/*
 * Keeps the transform's position, rotation and scale in step with inspector fields, each drawn
 * through an Incrementor attribute that names one of the two step arrays. OnDrawGizmos copies the
 * current transform into the fields, so moves made in the scene show up in the inspector.
 * OnValidate runs when a field is edited and writes every field back to the transform, using world
 * position and Euler angles.
 */
using UnityEngine;

public class SnapNScale : MonoBehaviour {

	[Header("Uniform Scale Values")]
	public bool scaleWholeObject;
	[HideInInspector]
	public float[] unitFloats = new float[]{0.1f, 0.25f, 0.5f, 1f, 2f, 5f, 10f};
	[HideInInspector]
	public float[] rotFloats = new float[]{5, 15f, 30f, 45f, 90f, 180f};

	[Header("Position Snap Values")]
	[Incrementor("unitFloats", "X Position", false)]
	public float xPos = 0;
	[Incrementor("unitFloats", "Y Position", false)]
	public float yPos = 0;
	[Incrementor("unitFloats", "Z Position", false)]
	public float zPos = 0;

	[Header("Rotation Snap Values")]
	[Incrementor("rotFloats", "X Rotation", true)]
	public float xRot = 0;
	[Incrementor("rotFloats", "Y Rotation", true)]
	public float yRot = 0;
	[Incrementor("rotFloats", "Z Rotation", true)]
	public float zRot = 0;
	[Incrementor("unitFloats", "Uniform Scale", false)]
	public float uniformScale = 1f;


	[Header("Scale Snap Values")]
	[Incrementor("unitFloats", "X Scale", false)]
	public float xScale = 1;
	[Incrementor("unitFloats", "Y Scale", false)]
	public float yScale = 1;
	[Incrementor("unitFloats", "Z Scale", false)]
	public float zScale = 1;

	void OnDrawGizmos () {
		xPos = this.transform.position.x;
		yPos = this.transform.position.y;
		zPos = this.transform.position.z;

		xRot = this.transform.eulerAngles.x;
		yRot = this.transform.eulerAngles.y;
		zRot = this.transform.eulerAngles.z;

		xScale = this.transform.localScale.x;
		yScale = this.transform.localScale.y;
		zScale = this.transform.localScale.z;
		// Averages the three axes, so a scale of (1, 2, 3) gives a uniform value of 2.
		uniformScale = (this.transform.localScale.x + this.transform.localScale.y + this.transform.localScale.z)/3;
	}

	void OnValidate () {
		this.transform.position = new Vector3 (xPos, yPos, zPos);
		this.transform.eulerAngles = new Vector3 (xRot, yRot, zRot);
		// When set, the uniform value replaces all three axes and the per-axis fields are ignored;
		// the next OnDrawGizmos then overwrites them from the resulting scale.
		if (scaleWholeObject) {
			this.transform.localScale = new Vector3 (uniformScale, uniformScale, uniformScale);
		} else {
			this.transform.localScale = new Vector3 (xScale, yScale, zScale);
		}
	}
}
