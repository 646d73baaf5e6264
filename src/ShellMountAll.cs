using UnityEngine;

/// <summary>
/// Ticking clear clears every ShelfMount beneath it; ticking clearAndMount also mounts a fresh fill.
/// </summary>
[ExecuteInEditMode]
public class ShellMountAll : MonoBehaviour {
    public bool clearAndMount;
    public bool clear;

    void Update()
    {
        if (clear || clearAndMount)
        {
            foreach (var mount in GetComponentsInChildren<ShelfMount>())
            {
                mount.Clear();
                if (clearAndMount)
                    mount.Mount();
            }
            clear = false;
            clearAndMount = false;
        }
    }
}
