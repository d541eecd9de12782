/*
 * Places instantiated UI packs. It strips the clone suffix, parents the pack under UI or its
 * camera when tk2d anchors are present, and restores the local position saved by SetInitialData.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIPack : MonoBehaviour {
	[SerializeField, HideInInspector]private Vector3 localPosition;
	void Awake () {
		int index = name.IndexOf("(Clone)");
		if(index>-1)
			name = name.Substring(0,index);
		if(UI.instance!=null){
			if(transform.parent == null || Application.isPlaying)
				transform.parent = UI.instance.transform;
			tk2dCameraAnchor[] cas = GetComponentsInChildren<tk2dCameraAnchor>();
			int l = cas.Length;
			if(l > 0){
				transform.parent = UI.camera.transform;
				while(l-->0){
					cas[l].AnchorCamera = UI.camera;
				}
			}
			transform.localPosition = localPosition;
		}
	}
	public void SetInitialData(){
		localPosition = transform.localPosition;
	}
}
