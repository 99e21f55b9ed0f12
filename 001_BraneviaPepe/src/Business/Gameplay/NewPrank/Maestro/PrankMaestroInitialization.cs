/*
 * Scene setup step that builds the battle, its view and the maestro, then reports them in a finish
 * message. InitializeCR waits for the maestro scene object, takes the battle input from the state
 * manager, waits for the prank data provider, and builds both teams' battle data. It then creates
 * the view and maestro and registers them on NewPrankFacade, and optionally loads character sound
 * prefabs. Next it invokes the completion callback and, only when no MaestroObject is assigned,
 * starts the battle itself. OnDestroy disposes the view and clears the facade.
 */
using System.Collections;
using System.Collections.Generic;

using Branevia.Pepe.Battle;
using Branevia.Pepe.Battle.DataImport;
using Branevia.Pepe.Battle.Model;
using Branevia.Pepe.Business.Gameplay.Common;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.NewPrank.DataImport;
using Branevia.Pepe.Business.Gameplay.NewPrank.Setup;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.Assets;
using Branevia.Pepe.Common.AssetBundleSystem;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;

using Frictionless;

using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.Maestro
{
    public class PrankMaestroInitialization : SceneInitializationBase<PrankMaestroInitializationFinishedMessage>
    {
        /// <summary>
        /// Optional; when null the sound prefab loading step is skipped entirely.
        /// </summary>
        public BattleSfxSetup BattleSfxSetup;
        /// <summary>
        /// When this field is assigned, InitializeCR does not call StartBattle, leaving the start
        /// to other code.
        /// </summary>
        public MaestroSceneObject MaestroObject;

        /// <summary>
        /// Kept in a field so the callback can run after the coroutine's waits.
        /// </summary>
        private System.Action _initCallback;

        private PrankMaestro _prankMaestro;
        private PrankModel _prankModel;
        private IPrankView _prankView;

        /// <summary>
        /// The fields it packs are only set once InitializeCR has built the battle; before that
        /// they are null.
        /// </summary>
        protected override PrankMaestroInitializationFinishedMessage CreateMessageFinishMessage()
        {
            return new PrankMaestroInitializationFinishedMessage
                   {
                       PrankMaestro = _prankMaestro,
                       PrankModel = _prankModel,
                       PrankView = _prankView
                   };
        }

        protected override void Initialize(System.Action onInitCompleted)
        {
            StartCoroutine(InitializeCR(onInitCompleted));
        }

        /// <summary>
        /// Index i in every input array describes the same character, so each array must be at
        /// least as long as its id array. Attacker region, level, quality and evolution come from
        /// the player's own character data. Defender level, quality and evolution come from the
        /// input arrays, and only their region is looked up.
        /// </summary>
        private static BattleInstanceData CreateBattleInstanceData(PrankMaestroInput input, IPrankDataProvider prankDataProvider)
        {
            CharacterFacade characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();

            int attackerTeamSize = input.AttackerIds.Length;
            var attackerTeam = new BattleTeam
                               {
                                   CharacterIds = new string[attackerTeamSize],
                                   CharacterNames = new string[attackerTeamSize],
                                   Regions = new string[attackerTeamSize],
                                   Levels = new int[attackerTeamSize],
                                   Qualities = new int[attackerTeamSize],
                                   Evolutions = new int[attackerTeamSize]
                               };
            for (int i = 0; i < attackerTeamSize; i++)
            {
                attackerTeam.CharacterIds[i] = input.AttackerIds[i];
                attackerTeam.CharacterNames[i] = input.AttackerNames[i];

                var charDataInfo = characterFacade.GetCharacterByGameItemId(input.AttackerIds[i]);
                
                attackerTeam.Regions[i] = charDataInfo.RegionData.Id;
                attackerTeam.Levels[i] = charDataInfo.PlayerItem.Level;
                attackerTeam.Qualities[i] = charDataInfo.PlayerItem.Quality;
                attackerTeam.Evolutions[i] = charDataInfo.PlayerItem.EvolutionLevel;
            }

            int defenderTeamSize = input.DefenderIds.Length;
            var defenderTeam = new BattleTeam
                               {
                                   CharacterIds = new string[defenderTeamSize],
                                   CharacterNames = new string[defenderTeamSize],
                                   Regions = new string[defenderTeamSize],
                                   Levels = new int[defenderTeamSize],
                                   Qualities = new int[defenderTeamSize],
                                   Evolutions = new int[defenderTeamSize]
                               };
            for (int i = 0; i < defenderTeamSize; i++)
            {
                defenderTeam.CharacterIds[i] = input.DefenderIds[i];
                defenderTeam.CharacterNames[i] = input.DefenderNames[i];
                defenderTeam.Levels[i] = input.DefenderLevels[i];
                defenderTeam.Qualities[i] = input.DefenderQualities[i];
                defenderTeam.Evolutions[i] = input.DefenderEvoLevels[i];

                var charDataInfo = characterFacade.GetCharacterByGameItemId(input.DefenderIds[i]);
                
                defenderTeam.Regions[i] = charDataInfo.RegionData.Id;
            }

            // The region argument comes from the input, whose default is set in PrankMaestroInput.
            return new BattleInstanceData(attackerTeam, defenderTeam, input.Seed, input.InjectedSkill, input.Region, prankDataProvider);
        }

        private PrankMaestro CreatePrankMaestro(BattleInstance battleInstance)
        {
            NewPrankFacade newPrankFacade = ServiceFactory.Instance.Resolve<NewPrankFacade>();
            MaestroSceneObject environmentalAssets = MaestroSceneObject.Instance;

            // InitializeCR has already waited for this instance, so the debug log view is used
            // there only if the instance became null again in between.
            _prankView = environmentalAssets != null
                            ? PrankViewFactory.CreatePepePrankView(environmentalAssets)
                            : PrankViewFactory.CreateDebugLogPrankView();

            var prankMaestro = new PrankMaestro(battleInstance, _prankView);

            // The facade makes the maestro and view reachable elsewhere; OnDestroy sets both back
            // to null.
            newPrankFacade.PrankMaestro = prankMaestro;
            newPrankFacade.PrankView = _prankView;

            return prankMaestro;
        }

        private IEnumerator InitializeCR(System.Action onInitCompleted)
        {
            _initCallback = onInitCompleted;
            
            while (MaestroSceneObject.Instance == null)
            {
                yield return null;
            }

            PepeStateManager pepeStateManager = ServiceFactory.Instance.Resolve<PepeStateManager>();
            // PopData takes the stored data; the cast throws if it holds anything other than a
            // PrankMaestroInput.
            PrankMaestroInput prankInput = (PrankMaestroInput)pepeStateManager.PopData();

            // This method never calls PrankDataProviderFactory.Initialize; it only waits for some
            // other code to have built the provider.
            while (!PrankDataProviderFactory.IsInitialized)
            {
                yield return null;
            }

            var battleInstance = new BattleInstance(CreateBattleInstanceData(prankInput, PrankDataProviderFactory.GetFactory()));

            _prankMaestro = CreatePrankMaestro(battleInstance);
            _prankModel = battleInstance.PrankModel;

            if (BattleSfxSetup != null)
            {
                // Completion waits until every requested sound prefab has reported back.
                yield return LoadCharacterSfx(prankInput);
            }
            
            // The callback runs before the optional StartBattle, so the finish message already
            // carries the maestro.
            _initCallback?.Invoke();
            
            if (MaestroObject == null)
            {
                _prankMaestro.StartBattle();
            }
        }

        private IEnumerator LoadCharacterSfx(PrankMaestroInput prankInput)
        {
            AssetFacade assetFacade = ServiceFactory.Instance.Resolve<AssetFacade>();
            var familyNames = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            // One slot for the common asset plus one per character name. Each load callback and
            // each skipped duplicate family takes one slot away. For example, 3 attackers and 3
            // defenders in 4 distinct families give 7: the common asset and 4 loads account for 5,
            // and the 2 duplicates account for 2.
            int totalCount = prankInput.AttackerNames.Length + prankInput.DefenderNames.Length + 1;

            // A loaded prefab is instantiated under this object; a null result still counts as
            // finished.
            var onFinishedLoading = new System.Action<GameObject>(
                go =>
                {
                    if (go != null)
                    {
                        Instantiate(go, transform);
                    }

                    totalCount--;
                }
            );

            AssetBundleResources.LoadAsync<GameObject>(BattleSfxSetup.CommonSfxAssetPath, onFinishedLoading);
            
            for (var i = 0; i < prankInput.AttackerNames.Length; i++)
            {
                string family = assetFacade.GetCharacterFamily(prankInput.AttackerNames[i]);
                // The set ignores case, so names sharing a family, in any letter case, load its
                // sound prefab only once.
                if (familyNames.Contains(family))
                {
                    totalCount--;
                    continue;
                }
                familyNames.Add(family);
                
                AssetBundleResources.LoadAsync<GameObject>(string.Format(BattleSfxSetup.SfxAssetPathFormat, family), onFinishedLoading);
            }
            
            for (var i = 0; i < prankInput.DefenderNames.Length; i++)
            {
                string family = assetFacade.GetCharacterFamily(prankInput.DefenderNames[i]);
                if (familyNames.Contains(family))
                {
                    totalCount--;
                    continue;
                }
                familyNames.Add(family);
                
                AssetBundleResources.LoadAsync<GameObject>(string.Format(BattleSfxSetup.SfxAssetPathFormat, family), onFinishedLoading);
            }

            // Polls once per frame until every load and skip has been counted.
            while (totalCount > 0)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The facade entries are cleared even if the view was never created.
        /// </summary>
        private void OnDestroy()
        {
            if (_prankView != null)
            {
                _prankView.Dispose();
                _prankView = null;
            }

            var newPrankFacade = ServiceFactory.Instance.Resolve<NewPrankFacade>();
            newPrankFacade.PrankMaestro = null;
            newPrankFacade.PrankView = null;
        }
    }
}
