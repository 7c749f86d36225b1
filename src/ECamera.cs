/*
 * Holds one camera and a flag saying whether it renders GUI.
 */
using UnityEngine;

[System.Serializable]
public class ECamera{
	public Camera camera;
	public bool  guiCamera;
	
	public ECamera( Camera cam , bool gui){
		camera = cam;
		this.guiCamera = gui;
	}
}
