/*
 * UpdateBoxCol fits the BoxCollider's centre and size to the renderer's bounds; Start and Update
 * are empty.
 */
using UnityEngine;

public class TestCulling : MonoBehaviour
{

    void Start()
    {

    }

    void UpdateBoxCol()
    {
        Bounds TargetBounds = GetComponent<Renderer>().bounds;
        GetComponent<BoxCollider>().center = TargetBounds.center;
        GetComponent<BoxCollider>().size = TargetBounds.size;
    }

    void Update()
    {

    }
}
