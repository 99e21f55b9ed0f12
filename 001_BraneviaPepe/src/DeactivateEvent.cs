/*
 * Turns off the GameObject this component is attached to, on request.
 */
using UnityEngine;

public class DeactivateEvent : MonoBehaviour
{
    public void DeactivateObject()
    {
        // Inactive objects also stop running their own scripts' updates.
        gameObject.SetActive(false);
    }

}
