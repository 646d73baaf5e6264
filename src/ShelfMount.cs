/*
 * Edit-mode tool that fills a shelf slot. Mount spawns a random prefab from fillPrefabs at this
 * transform's pose, gives it a random material from fillMaterials and parents it here, while Clear
 * destroys every child. Inspector toggles drive both through Update, and clearing runs before
 * mounting.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ShelfMount : MonoBehaviour {

	public MeshRenderer[] fillPrefabs;
	public Material[] fillMaterials;

	public bool shouldExecute;
	public bool shouldClear;

	// Use this for initialization
	void Start () {
	
	}

	// Ticking a toggle in the inspector does its work once, then turns the toggle off.
	void Update () {
		if (shouldClear) {
			shouldClear = false;
			Clear ();
		}
		if (shouldExecute) {
			shouldExecute = false;
			Mount ();
		}
	}

    public void Clear()
    {
        // Walks the children from last to first, because each immediate destroy removes a child
        // and shifts the indices of later ones.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }

	public void Mount() {
        MeshRenderer fillPrefab = fillPrefabs[Random.Range(0, fillPrefabs.Length)];
        Material fillMaterial = fillMaterials[Random.Range(0, fillMaterials.Length)];
        MeshRenderer fill = Instantiate(fillPrefab, transform.position, transform.rotation) as MeshRenderer;
        fill.sharedMaterial = fillMaterial;
        // SetParent keeps the world pose by default, so the fill stays where it was spawned.
        fill.transform.SetParent(this.transform);
	}
}
