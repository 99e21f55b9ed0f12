/*
 * Loads a material-icon setup asset once, in the constructor, into a dictionary from material id
 * to sprite. Lookups fall back to the setup's default icon for unknown ids.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Setup;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class MaterialIconLoader
    {
        private readonly Dictionary<string, Sprite> _iconDictionary;
        private Sprite _defaultIcon;

        public MaterialIconLoader()
        {
            _iconDictionary = new Dictionary<string, Sprite>();
            // If the asset is missing, the dictionary stays empty and the default icon stays null,
            // so every lookup returns null.
            var materialIconsSetup = Resources.Load<MaterialIconsSetup>("data/MaterialIconsSetup");

            if (materialIconsSetup != null)
            {
                LoadMaterials(materialIconsSetup);
            }
        }

        private void LoadMaterials(MaterialIconsSetup setup)
        {
            if (setup.Materials != null)
            {
                foreach (var material in setup.Materials)
                {
                    // Dictionary.Add throws on a duplicate MaterialId, which stops the loader from
                    // being constructed.
                    _iconDictionary.Add(material.MaterialId, material.Icon);
                }
            }

            _defaultIcon = setup.DefaultIcon;
        }

        public Sprite GetMaterial(string id)
        {
            // A null id throws ArgumentNullException from ContainsKey.
            return _iconDictionary.ContainsKey(id) ? _iconDictionary[id] : _defaultIcon;
        }
    }
}
