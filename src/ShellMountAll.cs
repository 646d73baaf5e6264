using UnityEngine;

/// <summary>
/// Holds only inspector toggles; this class has no code that reads them.
/// </summary>
[ExecuteInEditMode]
public class ShellMountAll : MonoBehaviour {
    public bool clearAndMount;
    public bool clear;
}
