/*
 * Gives the floor mesh a texture matching the scene mode. At Start it writes the first floor
 * texture for DARK or the second for LIGHT into a property block created in Awake, then applies
 * that block to the floor renderer.
 */
using UnityEngine;
using DG.Tweening;

using SnakeBalls;

public class Floor : MonoBehaviour
{
    public MeshRenderer _floorRender;
    private MaterialPropertyBlock _materialPropertyBlock;

    private void Awake()
    {
        _materialPropertyBlock = new MaterialPropertyBlock();
    }

    void Start () {
        if (GameManager.GetInstance().SceneMode == SceneMode.DARK)
        {
            this._materialPropertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._floorTex[0]); 
        }
        else if (GameManager.GetInstance().SceneMode == SceneMode.LIGHT)
        {
            this._materialPropertyBlock.SetTexture("_MainTex", MaterialManager.GetInstance()._floorTex[1]); 
        }

        this._floorRender.SetPropertyBlock(this._materialPropertyBlock);
    }
	
	void Update () {
		
	}
}
