/*
 * Makes a fury block pulse its emission color by stepping each channel toward targetColor and back
 * toward black, reversing direction when green passes either bound.
 */
using UnityEngine;
using SnakeBalls;

public class highLight : MonoBehaviour {

    private Material material;
    private bool isAdd;
    public int speed = 3;
    public Color targetColor = new Color (1, 0.83f, 0);

    // Use this for initialization
    void OnEnable () {
        // Fetched once each time the object is enabled, and Update reads and writes this
        // material's _EmissionColor.
        material = gameObject.GetComponent<Renderer> ().material;
    }
	
	// Update is called once per frame
	void Update () {

        if (!gameObject.GetComponent<Block>().furyBlock) return;
        float r = material.GetColor ("_EmissionColor").r;
        float g = material.GetColor ("_EmissionColor").g;
        float b = material.GetColor ("_EmissionColor").b;
        // Steps are counted per frame. With speed 3 and target green 0.83, green moves about 0.025
        // each frame, so a rise takes roughly 34 frames.
        if (isAdd) {
            if (g < targetColor.g)
            {
                material.SetColor("_EmissionColor", new Color(r + 0.01f * targetColor.r * speed, g + 0.01f * targetColor.g  * speed, b + 0.01f * targetColor.b * speed));
            }
            else
            {
                isAdd = false;
            }
        }
        else {
            if (g > 0) {
                material.SetColor("_EmissionColor", new Color(r - 0.01f * targetColor.r * speed, g - 0.01f * targetColor.g * speed, b - 0.01f * targetColor.b * speed));
            }
            else
            {
                isAdd = true;
            }

        }
    }
}
