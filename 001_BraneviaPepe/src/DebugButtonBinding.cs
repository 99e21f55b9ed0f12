/*
 * A component with no logic that only stores a public BaseDebugGenericItemView reference.
 */
using UnityEngine;

public class DebugButtonBinding : MonoBehaviour
{
    public Branevia.Pepe.Business.UI.BaseDebugGenericItemView View;
}
