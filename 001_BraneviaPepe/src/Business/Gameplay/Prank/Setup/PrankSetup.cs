/*
 * Unity ScriptableObject that holds the prank setup lists: characters, skills, audio, prefabs,
 * game object references, state names and props. Each list is initialised empty, so a fresh asset
 * has no null lists.
 */
using System.Collections.Generic;

using UnityEngine;


namespace Branevia.Pepe.Business.Gameplay.Prank.Setup {

    public class PrankSetup : ScriptableObject {

        public List< CharacterImpl > Character = new List< CharacterImpl >();
        public List< SkillImpl >     Skill     = new List< SkillImpl >();
        public List< AudioImpl >     Audio     = new List<AudioImpl>();
        public List<PrefabImpl> Prefab = new List<PrefabImpl>();
        public List<GameobjectImpl> GORefence = new List<GameobjectImpl>();
        public List<string> States = new List<string>();
        public List <PropImpl> Props = new List<PropImpl>();
    }

}
