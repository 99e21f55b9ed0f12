// Stand-in for the Reporter in-game log viewer plug-in: the component that the debug screen shows or hides; it keeps its state and draws nothing.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public static Reporter Instance;

    /// <summary>Opens the log viewer as soon as the component starts.</summary>
    public bool ForceDebugLogViewer;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
}
