/*
 * Adds or removes an extra material slot on the renderers of CharacterHolder's direct children.
 * While the slot is applied, it writes AnimatedColor into the material property named ColorString
 * every frame, so animating AnimatedColor tints the character.
 */
using UnityEngine;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Frictionless;

namespace Branevia.Pepe.Misc
{
    [ExecuteInEditMode]
    public class AnimateCharacterMaterial : MonoBehaviour
    {
        public Transform CharacterHolder;
        public Material TargetMaterial;
        public string ColorString;
        public Color AnimatedColor;
        private Material _animatedMaterial;

        private void Awake()
        {
            // Starts disabled so Update does not run until ApplyMaterial enables it.
            enabled = false;
            _animatedMaterial = Instantiate(TargetMaterial);
        }

        public void ApplyMaterial()
        {
            SetMaterial(true);
        }

        public void DisableMaterial()
        {
            SetMaterial(false);
        }

        private void SetMaterial(bool active)
        {
            if (CharacterHolder == null)
            {
                LogCharacterHolderError();
                return;
            }

            // A fresh copy of TargetMaterial is made on every call, so Update writes to the copy
            // made by the latest call.
            _animatedMaterial = Instantiate(TargetMaterial);
            for (int i = 0; i < CharacterHolder.childCount; i++)
            {
                var childRenderer = CharacterHolder.GetChild(i).GetComponent<Renderer>();
                if (childRenderer == null)
                {
                    continue;
                }

                // Applying grows the array by one and puts the copy in the new last slot;
                // disabling shrinks it by one and drops whatever material is last. Example: a
                // child with 2 materials has 3 after an apply and 2 again after a disable; two
                // applies in a row give 4.
                var materialsForChild = active
                    ? new Material[childRenderer.sharedMaterials.Length + 1]
                    : new Material[childRenderer.sharedMaterials.Length - 1];
                
                for (int j = 0; j < materialsForChild.Length && j < childRenderer.sharedMaterials.Length; j++)
                {
                    materialsForChild[j] = childRenderer.sharedMaterials[j];
                }

                if (active)
                {
                    materialsForChild[materialsForChild.Length - 1] = _animatedMaterial;
                }

                childRenderer.sharedMaterials = materialsForChild;
            }

            enabled = active;
        }
        
        private void Update()
        {
            _animatedMaterial.SetColor(ColorString, AnimatedColor);
        }

        private void LogCharacterHolderError()
        {
            // Resolves the selected character through the service locator only to name it in the
            // error log.
            CharacterDataInfo selectedChar = ServiceFactory.Instance.Resolve<CollectionFacade>().GetSelectedCharacterInfo();
            Debug.LogErrorFormat("[AnimateCharacterMaterial] - CharacterHolder is null | Selected char: {0} - {1}", selectedChar.GameItem.Name, selectedChar.GameItem.Id);
        }
    }
}
