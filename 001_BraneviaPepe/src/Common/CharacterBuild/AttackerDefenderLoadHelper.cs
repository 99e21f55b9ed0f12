/*
 * Installs a newly built character instance as the current one in a slot passed by reference,
 * releasing the instance it replaces. Optionally, it moves the instance so its head_helper child
 * lines up with a camera, then activates it. Returns false when there is no new handle, when the
 * handle belongs to another character, or when the head helper is missing.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.CharacterBuild
{
    public static class AttackerDefenderLoadHelper
    {
        private const string _headHelperGameObjectName = "head_helper";

        public static bool ProcessCharacterInstance(string characterId, ICharacterInstanceHandle newCharacterInstanceHandle, ref ICharacterInstanceHandle currentCharacterInstanceHandle, Camera localCamera = null)
        {
            if (newCharacterInstanceHandle == null)
            {
                return false;
            }
			if(currentCharacterInstanceHandle != newCharacterInstanceHandle)
			{				
	            FreeCharacter(currentCharacterInstanceHandle);
            }
            // On an id mismatch, both handles are released, and currentCharacterInstanceHandle is
            // not reassigned.
            if (newCharacterInstanceHandle.Id != characterId)
            {
                FreeCharacter(newCharacterInstanceHandle);
                FreeCharacter(currentCharacterInstanceHandle);
                return false;
            }
            currentCharacterInstanceHandle = newCharacterInstanceHandle;

            if (localCamera != null)
            {
				Transform headHelper = currentCharacterInstanceHandle.Instance.transform.Find(_headHelperGameObjectName);
				if(headHelper == null)
                {
					Debug.LogErrorFormat("There is no '{0}' Game Object in the character '{1}'", _headHelperGameObjectName, currentCharacterInstanceHandle.Instance.name);
					return false;
                }
                // The offset is the camera position minus the head position, with z zeroed; for
                // example, camera (0, 1.5, -10) and head (0, 1.2, 0.1) give a local position of
                // (0, 0.3, 0).
                Vector3 deltaDistanceFromCameraToHead = localCamera.transform.localPosition - headHelper.localPosition;
				deltaDistanceFromCameraToHead.z = 0f;
				currentCharacterInstanceHandle.Instance.transform.localPosition = deltaDistanceFromCameraToHead;
				currentCharacterInstanceHandle.Instance.transform.localScale = headHelper.localScale;
            }

			currentCharacterInstanceHandle.Instance.SetActive(true);
            return true;
        }

        public static void FreeCharacter(ICharacterInstanceHandle characterNewInstance)
        {
            if (characterNewInstance != null)
            {
                characterNewInstance.Free();
            }
        }
    }
}
