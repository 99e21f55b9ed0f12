/*
 * Runs a city character's idle and wandering behaviour on the NavMesh, and focuses the camera and
 * missions UI on it when it is selected. Initialize stores the player item and starts a coroutine
 * that waits for CharacterFacade, then loads behaviour data and camera settings. Update runs a
 * small Idle, SpecialIdle and Walking state machine only while the body is visible, initialization
 * has finished, movement is allowed and the character has a house. NextState picks the next
 * behaviour by weighted random choice. ChangeState keeps the animator trigger, the NavMeshAgent
 * and culling registration in step with the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Common.CharacterBuild.Data;
using Branevia.Pepe.Common.CharacterPostprocessor.Components;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.Audio;
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Profiling;
using Object = System.Object;
using Random = UnityEngine.Random;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding.Characters {
	[RequireComponent(typeof(BoxCollider))]
	[RequireComponent(typeof(NavMeshAgent))]
	[RequireComponent(typeof (Rigidbody))]
	public class CityCharacterControl : MonoBehaviour {
		private const string _animIdle = "idle";
		private const string _animSpecialIdle = "specialIdle";
		private const string _animWalking = "walking";
		/// <summary>
		/// Starts as Idle, the enum's first value, until ChangeState or Update assigns it.
		/// </summary>
		private CharacterState _currentCharacterState;
		private Animator _animator;
		private NavMeshAgent _navMeshAgent;
		public PlayerItem _characterPlayerItem;
		private CharacterBehaviorData _characterBehaviorData;
		private SkinnedMeshRenderer _bodySkinnedMeshRenderer;
		/// <summary>
		/// Set when a RequestedAcquireBuilding message names this character's house and cleared by
		/// the matching NewBuildingReadyMessage; while it is set, SelectCharacter does nothing.
		/// </summary>
		private bool _waitingBuildingToBeReady;
		private EyeAnimationComponent _eyeAnimationComponent;

		/// <summary>
		/// Defaults only; the init coroutine overwrites them from configuration, and they are
		/// passed to CenterCameraToCharacter as an (x, z) world offset.
		/// </summary>
		private float _posZOffset = -4f;
		private float _posXOffset = 4f;
		private float _camZoom;

		private bool _initilized;
		/// <summary>
		/// Walking treats a remaining distance in (0, 0.15] as arrival.
		/// </summary>
		private const float _minDistanceToChangeBehavior = 0.15f;
		private const float _minRandomPosValue = 0.5f;
		private const float _navMeshRange = 100f;
		private const float _navMeshAngularSpeed = 300f;
		/// <summary>
		/// Copied from the chosen IdleBehavior entry on GoRandomPlace and used as the minimum and
		/// maximum size of each axis offset when picking a walk target.
		/// </summary>
		private float _walkMinDistance;
		private float _walkMaxDistance;
		private bool _forceStopMoving;
		

		public PlayerItem CharacterPlayerItem {
			get { return _characterPlayerItem; }
		}

		/// <summary>
		/// Resolved again on every access and null when the facade resolves to null; Update reads
		/// it several times per frame.
		/// </summary>
		CharacterDataInfo _characterDataInfo {
			get {
				var characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>( true );
				return characterFacade != null ? characterFacade.GetCharacterByGameItemId( CharacterPlayerItem.ItemId ) : null;
			}
		}
		bool _isVisible {
			get { return this._bodySkinnedMeshRenderer.isVisible; }
		}

		private bool _cachedFreeToMove = true;
		/// <summary>
		/// The getter ANDs the cached flag, ForceStopMoving and tutorial completion, and is false
		/// when no TutorialFacade is registered; the setter writes only the cached flag, so setting
		/// true can still read back false.
		/// </summary>
		public bool FreeToMove {
			private get {
				return
					this._cachedFreeToMove
					&&
					!this.ForceStopMoving
				&& ServiceFactory.Instance.HasInstance<TutorialFacade>()
				&& ServiceFactory.Instance.Resolve<TutorialFacade>().OnRailsTutorialCompleted
				;
			}
			set {
				this._cachedFreeToMove = value;
			}
		}

		public bool ForceStopMoving {
			get {
				return this._forceStopMoving;
			}
			set {
				this._forceStopMoving = value;
				this.OnForceStopMovingChanged( value );
			}
		}

		/// <summary>
		/// For a housed character ForceIdleTimed calls ChangeState, which re-enables the agent only
		/// for Walking; so even after release the agent is switched off again until the state
		/// returns to Walking.
		/// </summary>
		void OnForceStopMovingChanged( bool forceStopMovingValue ) {
			if ( forceStopMovingValue == true ) {
				if ( this._characterDataInfo.HasHouse() ) {
					this.ForceIdleTimed( 1f );
				}
				this._navMeshAgent.enabled = false;
			}
			else {
				this._navMeshAgent.enabled = true;
				if ( this._characterDataInfo.HasHouse() ) {
					this.ForceIdleTimed( 1f );
				}
			}
		}

		/// <summary>
		/// Listeners added here are removed in OnDestroy with the same handlers.
		/// </summary>
		void Start() {
			_animator = GetComponent<Animator>();
			_navMeshAgent = GetComponent<NavMeshAgent>();
			_navMeshAgent.angularSpeed = _navMeshAngularSpeed;
			_navMeshAgent.autoBraking = true;
			_eyeAnimationComponent = GetComponent<EyeAnimationComponent>();

			var renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
			for ( int i = 0; i < renderers.Length; i++ ) {
				// The first child renderer whose name contains "body", ignoring case, is used for
				// visibility checks.
				if ( renderers[i].name.Contains( "body", StringComparison.OrdinalIgnoreCase ) ) {
					this._bodySkinnedMeshRenderer = renderers[i];
					break;
				}
			}

			MessageRouter.AddListener<RequestedAcquireBuilding>( OnNewBuildingMessage );
			MessageRouter.AddListener<NewBuildingReadyMessage>( OnNewBuildingReadyMessage );
		}

		public void OnDestroy() {
			MessageRouter.RemoveListener<RequestedAcquireBuilding>( OnNewBuildingMessage );
			MessageRouter.RemoveListener<NewBuildingReadyMessage>( OnNewBuildingReadyMessage );
		}

		private void OnNewBuildingReadyMessage( NewBuildingReadyMessage obj ) {
			if ( this._characterDataInfo != null && obj.NewItem.ItemId == this._characterDataInfo.HouseId ) {
				this._waitingBuildingToBeReady = false;
			}
		}

		private void OnNewBuildingMessage( RequestedAcquireBuilding obj ) {
			if ( this._characterDataInfo != null && obj.BuildingId == this._characterDataInfo.HouseId ) {
				this._waitingBuildingToBeReady = true;
			}
		}
		
		private void EnableEyeAnimationComponent() {
			if (!this._eyeAnimationComponent.enabled) {
				this._eyeAnimationComponent.enabled = true;
			}
		}

		/// <summary>
		/// Leaves the component running when UseOldMethod is set.
		/// </summary>
		private void DisableEyeAnimationComponent() {
			if (!this._eyeAnimationComponent.UseOldMethod && this._eyeAnimationComponent.enabled) {
				this._eyeAnimationComponent.enabled = false;
			}
		}

		/// <summary>
		/// Off-screen characters skip both eye animation and state logic, and their state is left
		/// as it was until they become visible again.
		/// </summary>
		private void Update() {
			if ( this._isVisible == false ) {
				this.DisableEyeAnimationComponent();
				return;
			}
			this.EnableEyeAnimationComponent();

			if ( this._initilized == false
				|| this.FreeToMove == false
				|| this._characterDataInfo == null
				|| this._characterDataInfo.HasHouse() == false ) {
				// Assigned directly rather than through ChangeState, so no animator trigger fires
				// and the agent and culling registration stay as they were.
				_currentCharacterState = CharacterState.Idle;
				return;
			}
			
			switch ( _currentCharacterState ) {
				case CharacterState.Idle:
					Idle();
					break;
				case CharacterState.Walking:
					Walking();
					break;
				case CharacterState.SpecialIdle:
					SpecialIdle();
					break;
			}
		}

		/// <summary>
		/// A null item leaves the character uninitialized, and Update keeps it Idle.
		/// </summary>
		public void Initialize( PlayerItem characterPlayerItem ) {
			if ( characterPlayerItem == null ) {
				Debug.LogError( $"[CityCharacterControl.Initialize()] 'characterPlayerItem' cannot be null!");
				return;
			}

			this._characterPlayerItem = characterPlayerItem;
			StartCoroutine( this.InitializeCharacterCoroutine() );
		}

		private IEnumerator InitializeCharacterCoroutine() {
			CharacterFacade characterFacade;
			// Polls once per frame, resolving the facade each time, until it reports initialized.
			while ( !( characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>() ).IsInitialized ) {
				yield return null;
			}

			var characterObjectConfiguration = characterFacade.Configuration;

			if ( characterObjectConfiguration != null ) {
				// Looked up by the item's game-item name and id; a missing entry falls back to
				// default behaviour data.
				var characterObjectData = characterObjectConfiguration.GetConfigForCharacter( this._characterPlayerItem.GetGameItem<GICharacter>().Name, this._characterPlayerItem.ItemId );
				this._characterBehaviorData = characterObjectData != null ? characterObjectData.CharacterBehavior : new CharacterBehaviorData();
				// CamOffset's y component is used as the Z offset.
				this._posXOffset = characterObjectConfiguration.CamOffset().x;
				this._posZOffset = characterObjectConfiguration.CamOffset().y;
				this._camZoom = characterObjectConfiguration.CamZoom();

				// Stays false when the configuration is null, so the character never leaves Idle.
				this._initilized = true;
			}
			else {
				Debug.LogError( $"[CityCharacterControl.Initialize()] 'CharacterFacade.Configuration' cannot be null!");
			}
		}

		/// <summary>
		/// Accumulates deltaTime in Idle until it exceeds _maxIdleTime, which ForceIdleTimed or a
		/// GoSpecialIdle choice sets.
		/// </summary>
		private float _idleTimeCount;
		private float _maxIdleTime = 0f;
		
		/// <summary>
		/// SpecialIdle lasts one Update and then drops into Idle. For example, ForceIdleTimed(1)
		/// means one frame of SpecialIdle, then Idle until the counter passes 1 second, then
		/// NextState. _idleTimeCount is not reset here, so time already counted still applies.
		/// </summary>
		private void ForceIdleTimed( float idleTime = 1f ) {
			this._maxIdleTime = idleTime;
			this.ChangeState( CharacterState.SpecialIdle );
		}

		private void Idle( ) {
			if (_idleTimeCount > _maxIdleTime) {
				_idleTimeCount = 0;
				NextState();
			} else {
				_idleTimeCount += Time.deltaTime;
			}
		}

		/// <summary>
		/// Assigns Idle directly without a trigger, so the special-idle animation keeps playing
		/// while the Idle timer runs.
		/// </summary>
		private void SpecialIdle() {
			_currentCharacterState = CharacterState.Idle;
		}

		/// <summary>
		/// A zero remaining distance is not arrival. If the agent is also not stopped, the code
		/// falls through and picks a new destination.
		/// </summary>
		private void Walking() {
			if (_navMeshAgent.enabled == false) {
				return;
			}
			if (_navMeshAgent.remainingDistance <= _minDistanceToChangeBehavior && _navMeshAgent.remainingDistance > 0) {
				NextState();
				return;
			}
			if ( this._navMeshAgent.isStopped == false
				 && this._navMeshAgent.remainingDistance > _minDistanceToChangeBehavior ) {
				return;
			}
			
			// Each axis gets a size in [min, max] with a random sign. For example, min 2 and max 5
			// might give 3.4, flipped to -3.4; the point is then snapped to the nearest NavMesh
			// position within 100 units.
			float offsetX = Random.Range(_walkMinDistance, _walkMaxDistance);
			if (Random.value < 0.5f) {
				offsetX *= -1;
			}
			float offsetZ = Random.Range(_walkMinDistance, _walkMaxDistance);
			if (Random.value < 0.5f) {
				offsetZ *= -1;
			}
			
			Vector3 possiblePoint = new Vector3(transform.position.x + offsetX, transform.position.y, transform.position.z + offsetZ);
			NavMeshHit hit;
			// If sampling fails nothing changes, and the next Update tries another random point.
			if (NavMesh.SamplePosition(possiblePoint, out hit, _navMeshRange, NavMesh.AllAreas)) {
				_navMeshAgent.destination = hit.position;
				_navMeshAgent.speed = _characterBehaviorData.WalkSpeed;
				_navMeshAgent.isStopped = false;
			}
		}

		private void NextState() {
			// With an empty list the state is unchanged; in Idle the timer was already reset, so
			// the idle period simply repeats.
			if ( this._characterBehaviorData.IdleBehavior.Count <= 0 ) {
				return;
			}

			int idleBehaviorSelected = RandomBehaviorWeight(_characterBehaviorData.IdleBehavior);

			var nextBehaviorChoice = _characterBehaviorData.IdleBehavior[idleBehaviorSelected].Behavior;
			// Maps a random ValidBehaviorChoices value to the IdleBehaviorChoices member with the
			// same name; if none matches, RandomBehavior stays and the default branch logs and
			// idles.
			if ( nextBehaviorChoice == IdleBehaviorChoices.RandomBehavior ) {
				Array idleBehaviorChoices = Enum.GetValues( typeof(IdleBehaviorChoices) );
				Array validBehaviorChoices = Enum.GetValues( typeof(ValidBehaviorChoices) );

				ValidBehaviorChoices randomBehaviorName = (ValidBehaviorChoices) validBehaviorChoices.GetValue(UnityEngine.Random.Range(0,validBehaviorChoices.Length ));
				foreach ( IdleBehaviorChoices behaviorChoice in idleBehaviorChoices ) {
					if ( behaviorChoice.ToString() == randomBehaviorName.ToString() ) {
						nextBehaviorChoice = behaviorChoice;
						break;
					}
				}
			}

			var idleBehaviorData = _characterBehaviorData.IdleBehavior[idleBehaviorSelected];
			switch ( nextBehaviorChoice ) {
				case IdleBehaviorChoices.GoIdle:
					ChangeState(CharacterState.Idle);
					break;
				case IdleBehaviorChoices.GoSpecialIdle:
					// For example, a minimum of 2, a random time of 3 and Random.value 0.5 give
					// 3.5 seconds.
					_maxIdleTime = idleBehaviorData.IdleMinTime + idleBehaviorData.IdleRandomTime*Random.value;
					ChangeState(CharacterState.SpecialIdle);
					break;
				case IdleBehaviorChoices.GoRandomPlace:
					_walkMinDistance = idleBehaviorData.WalkMinDistance;
					_walkMaxDistance = idleBehaviorData.WalkMaxDistance;
					ChangeState(CharacterState.Walking);
					break;
				default:
					Debug.LogErrorFormat("[CityCharacterControl] {0}: NextState() - Invalid behavior: {1}", this.gameObject.name,  nextBehaviorChoice);
					ChangeState(CharacterState.Idle);
					break;
			}
		}

		/// <summary>
		/// Weighted pick. With weights [1, 3] the total is 4; Random.value 0.6 gives ceil(2.4) = 3,
		/// and the accumulator goes 1, then 4 ≥ 3, so index 1. Random.value 0 gives a target of 0
		/// and index 0.
		/// </summary>
		private static int RandomBehaviorWeight( List<IdleBehavior> behaviors )
		{
			int totalWeight = behaviors.Sum( (i) => i.Weight );
			int randomWeight = Mathf.CeilToInt(totalWeight * Random.value);
			int weightAccumulator = 0;
			for (int i = 0; i < behaviors.Count; i++ ) {
				weightAccumulator += behaviors[i].Weight;
				if ( weightAccumulator >= randomWeight ) {
					return i;
				}
			}
			return 0;
		}

		private const string _voiceOverCharacterSelect = "character_select";

		/// <summary>
		/// Stops wandering, selects this item in the city, disables the agent through SpecialIdle,
		/// then moves, rotates and zooms the camera before opening the UI and playing the
		/// voice-over.
		/// </summary>
		public void SelectCharacter() {
			if (this._waitingBuildingToBeReady) {
				return;
			}
			this.FreeToMove = false;

			var cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
			var previousItem = cityFacade.GetSelectedItem();
			cityFacade.SelectCityItemByGameItemId( this.CharacterPlayerItem.ItemId );

			ChangeState(CharacterState.SpecialIdle);
			
			CenterCameraToCharacter(new Vector2(_posXOffset, _posZOffset));
			MakeCharacterFaceCamera();
			ZoomCameraIntoCharacter();

			// Switches to the missions UI unless it is already showing and the previously selected
			// item is this character.
			if (!UIManagerUtils.IsAtUIState("CHARACTER_MISSIONS") || !string.Equals(previousItem.GameItem.Id, this.CharacterPlayerItem.ItemId) ) {
				UIManager.Instance.ChangeState( "CHARACTER_MISSIONS", this._characterDataInfo.GameItem.Id );
			}
			
			var characterName = this._characterDataInfo.GameItem.Name;
			ServiceFactory.Instance.Resolve<IAudioPlayerFacade>().PlayVoiceOver(_voiceOverCharacterSelect, characterName);
		}

		void CenterCameraToCharacter(Vector2 offset) {
			// Uses world x and z plus the offset; the extension call adds an
			// aspect-ratio-dependent camera shift.
			Vector2 characterSelectedPos = new Vector2(transform.position.x + offset.x, transform.position.z + offset.y);

			MessageRouter.RaiseMessage( new EventMoveTo { position = characterSelectedPos.AppendAspectRatioDependentCameraOffset() } );
        }

		void ZoomCameraIntoCharacter() {
			EventZoomTo zoomTo = new EventZoomTo { zoom = _camZoom };
			MessageRouter.RaiseMessage( zoomTo );
		}

		void MakeCharacterFaceCamera() {
			this.transform.localEulerAngles = new Vector3( 0, _characterBehaviorData.CharacterSelectedRotation, 0 );
        }

		/// <summary>
		/// The trigger fires only on a real state change, but agent enablement and culling
		/// registration are recomputed on every call: a Walking character that is free to move is
		/// removed from culling, and any other is registered.
		/// </summary>
		private void ChangeState(CharacterState newState) {
			if (_currentCharacterState != newState) {
				_currentCharacterState = newState;
				_animator.SetTrigger(CharacterStateToAnimParam(newState));
			}

			_navMeshAgent.enabled = _currentCharacterState == CharacterState.Walking && this.FreeToMove;
			
			if (_navMeshAgent.enabled) {
				CityBuilderObjectCulling.Instance.UnregisterObject( this.transform );
			} else {
				CityBuilderObjectCulling.Instance.RegisterObject( this.transform );
			}
		}

		/// <summary>
		/// Switches on the field, which ChangeState has already set to newState, so the two agree.
		/// </summary>
		private string CharacterStateToAnimParam(CharacterState characterState) {
			switch (_currentCharacterState) {
					case CharacterState.Idle:
						return _animIdle;
					case CharacterState.SpecialIdle:
						return _animSpecialIdle;
					case CharacterState.Walking:
						return _animWalking;
					default:
						Debug.LogErrorFormat("[CityCharacterControl] CharacterStateToAnimParam() - Ivalid characterState: {0}", characterState);
						return _animIdle;
				}
		}

		private enum CharacterState {
			Idle,
			SpecialIdle,
			Walking,
		}
	}
}
