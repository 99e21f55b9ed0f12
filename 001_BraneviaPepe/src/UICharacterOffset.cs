/*
 * Sets the global shader float "_CharacterOffset" while enabled and sets it to zero when disabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICharacterOffset : MonoBehaviour
{
	public float offset = 0.2f;

	private void OnEnable() {
		Shader.SetGlobalFloat("_CharacterOffset", offset);
	}

	private void OnDisable() {
		Shader.SetGlobalFloat("_CharacterOffset", 0);
	}
}
