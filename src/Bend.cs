/*
 * Copies the inspector values into global shader properties every frame, in edit mode as well as
 * play mode, so any shader reading these globals sees them without a per-material reference.
 * Turning Off zeroes the seven floats but leaves the two vectors at their last pushed values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Bend : MonoBehaviour {

	public bool Off;
	public Vector3 RefOff;
	public Vector3 Dance;
	public float Turn;
	public float HOff;
	public float ZOff;
	public float ZOn;
	public float XScale;
	public float YCor;
	public float ZCor;

	int idRefOff;
	int idDance;
	int idTurn;
	int idHOff;
	int idZOff;
	int idZOn;
	int idXScale;
	int idYCor;
	int idZCor;
	
	void Awake() {
		idRefOff= Shader.PropertyToID("_RefOff");
		idDance	= Shader.PropertyToID("_Dance");
		idTurn	= Shader.PropertyToID("_Turn");
		idHOff	= Shader.PropertyToID("_HOff");
		idZOff	= Shader.PropertyToID("_ZOff");
		idZOn	= Shader.PropertyToID("_ZOn");
		idXScale= Shader.PropertyToID("_XScale");
		idYCor	= Shader.PropertyToID("_YCor");
		idZCor	= Shader.PropertyToID("_ZCor");
		// Calling Update here sets the globals as soon as the object loads; the IDs above must be
		// resolved first because Update reads them.
		Update();
	}

	// Update is called once per frame
	void Update() {
		if(!Off){
			Shader.SetGlobalVector(idRefOff,RefOff);
			Shader.SetGlobalVector(idDance,Dance);
			Shader.SetGlobalFloat(idTurn,Turn);
			Shader.SetGlobalFloat(idHOff,HOff);
			Shader.SetGlobalFloat(idZOff,ZOff);
			Shader.SetGlobalFloat(idZOn,ZOn);
			Shader.SetGlobalFloat(idXScale,XScale);
			Shader.SetGlobalFloat(idYCor,YCor);
			Shader.SetGlobalFloat(idZCor,ZCor);
		}else{
			Shader.SetGlobalFloat(idTurn,0);
			Shader.SetGlobalFloat(idHOff,0);
			Shader.SetGlobalFloat(idZOff,0);
			Shader.SetGlobalFloat(idZOn,0);
			Shader.SetGlobalFloat(idXScale,0);
			Shader.SetGlobalFloat(idYCor,0);
			Shader.SetGlobalFloat(idZCor,0);
		}
	}
}
