/*
 * Runs the city editor's placement workflow. It listens on the MessageRouter for touch, drag, tap
 * and placement messages, moves a preview copy of a building over its region's grid, and commits
 * or cancels the result through InventoryFacade and CityManager. A placement starts in
 * RestoreBuilding or in one of the edit-start handlers. Each asks CityFacade.BuildBuildings for an
 * asset and passes it to Event_SetStateAdd, which spawns the preview and sets CurrentState.
 * Touch-begin, drag and drag-end handlers then move the preview cell by cell and refresh the
 * validity indicator. A BuildingPlacementResultMessage ends the cycle through Building_SetFinal or
 * Building_SetCancel, and taps made outside an edit select houses or banks and move the camera.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Entities;
using Branevia.Pepe.Business.Gameplay.CityBuilding.Events;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.Prank.Data;
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.MVVM.Bindings.Util;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Common.Util.UI;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Branevia.UI.Base;
using Branevia.Util;
using Frictionless;
using JetBrains.Annotations;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using EBuildingSubtype = Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    /// <summary>
    /// Start fetches CityManager with GetComponent, and most handlers use _cityManager without a
    /// null check, so the component must sit on the same GameObject.
    /// </summary>
    [RequireComponent(typeof(CityManager))]
    public class CityEdit : MonoBehaviour
    {
        /// <summary>
        /// Trigger hash fired on each freshly instantiated preview's Animator in Event_SetStateAdd.
        /// </summary>
        private static readonly int _buildingStateInit = Animator.StringToHash("init");

        /// <summary>
        /// These message instances are static, so every CityEdit shares them, and their fields are
        /// overwritten before each raise; a listener that keeps a reference will see later values.
        /// </summary>
        private static readonly EventMoveConstant _evtMoveConstant = new EventMoveConstant();
        private static readonly PlacementConfirmAttrMessage _evtEditWindowSetVisibity = new PlacementConfirmAttrMessage();
        private static readonly EventForceDraggingImmediate _evtForceDraggingImmediate = new EventForceDraggingImmediate();
        private static readonly EventZoomTo _evtZoomTo = new EventZoomTo();
        private static readonly EventMoveTo _evtMoveTo = new EventMoveTo();
        /// <summary>
        /// Sound hashes passed to SoundManager.PlaySound: the first plays when a preview is shown
        /// or dropped, the second when a new building is acquired.
        /// </summary>
        private static readonly int _evtFxPlacement = Animator.StringToHash("sfx_placement");
        private static readonly int _evtFxPlacementconfirm = Animator.StringToHash("sfx_constructdefault");

        #region Inspector

        /// <summary>
        /// Gate checked by almost every handler: None means idle, Building means a new item is
        /// being placed, and Editing means an existing building is being moved; Building_SetFinal
        /// also accepts Upgrading and Remove as no-ops.
        /// </summary>
        [FormerlySerializedAs("_currentState")]
        public CityEditState CurrentState = CityEditState.None;

		[UnityEngine.Serialization.FormerlySerializedAs("_indicator")]
        public GameObject Indicator;

        /// <summary>
        /// Fraction of each half-screen that forms the edge-scroll band while dragging; with 0.2
        /// only touches in the outer 20% of either half scroll the camera.
        /// </summary>
        public float Margin = 0.2f;
        /// <summary>
        /// Multiplied by Screen.height and Time.deltaTime to get the per-frame edge-scroll step.
        /// </summary>
        public float ScrollSpeed = 0.025f;

        /// <summary>
        /// These offsets are added to the selected building's world X and Z before the aspect-ratio
        /// correction, and the zoom value is sent unchanged in EventZoomTo.
        /// </summary>
        [Header("Camera Offset")]

        [Header("- Selected House")]

        [SerializeField, Range(-20.0f, 20.0f)]
        private float _houseXOffset = 7.0f;

        [SerializeField, Range(-20.0f, 20.0f)]
        public float _houseZOffset = -4.0f;

        [SerializeField, Range(-20.0f, 20.0f)]
        private float _houseZoomOffset = 0.5f;

        /// <summary>
        /// Used only when a bank is tapped in Upgrade_SelectBuilding; houses use the house offsets
        /// above.
        /// </summary>
        [Header("- Selected City Bank")]

        [SerializeField, Range(-20.0f, 20.0f)]
        private float _bankXOffset = 3.0f;
    
        [SerializeField, Range(-20.0f, 20.0f)]
        private float _bankZOffset = -3.0f;

        [SerializeField, Range(-20.0f, 20.0f)]
        private float _bankZoomOffset = 0f; 

        #endregion

        #region Private Members

        /// <summary>
        /// Tracks the building started by RestoreBuilding, so its BuildBuildings callback can tell
        /// whether the placement was cancelled before the asset arrived.
        /// </summary>
        private NewBuildingData _newBuildingData;

        internal struct NewBuildingData
        {
            /// <summary>
            /// Set to Unconfirmed by RestoreBuilding, to Confirmed by a successful acquire in
            /// Building_SetFinal, and to Cancelled by Building_SetCancel.
            /// </summary>
            internal enum BuildingState
            {
                Unconfirmed,
                Confirmed,
                Cancelled
            }
            
            public BuildingState state;
            public string GameItemId;
        }

        /// <summary>
        /// Manhattan distance in cells that a drag must cover, from the touch-begin cell, before
        /// the preview starts to move.
        /// </summary>
        private const int _startDragCellDistance = 2;

        /// <summary>
        /// Preview instance under edit; it is null or destroyed when no edit is active, and the
        /// handlers test it with Unity's bool conversion so destroyed objects count as absent.
        /// </summary>
        private GameObject _currentBuilding = null;
        /// <summary>
        /// When hidden, the indicator is parked at y = -10000 rather than deactivated.
        /// </summary>
        private MatrixIndicator _goIndicator;

        private InventoryFacade _inventoryFacade;
        private CityFacade _cityFacade;

        /// <summary>
        /// Bit masks built in Start as 1 &lt;&lt; layer index; Upgrade_SelectBuilding ORs the
        /// building and tutorial masks so a raycast can hit either layer.
        /// </summary>
        private static int _groundRayMask;
        private static int _buildingRayMask;
        private static int _tutorialRayMask;

        /// <summary>
        /// Asset the preview was cloned from; its Definitions supply the collision footprint and
        /// the offset used in every position calculation.
        /// </summary>
        private BuildingAssetInstance _editCurrentBuilding;
        /// <summary>
        /// Game item id used to look up the building's region matrix again in each drag handler.
        /// </summary>
        private string _editCurrentItemId;
        /// <summary>
        /// Null when a new building comes from RestoreBuilding; Building_AdquireItemReceived fills
        /// it once the server's NewBuildingMessage arrives.
        /// </summary>
        private string _editCurrentPlayerItemId;
        /// <summary>
        /// Cell under the finger at touch-begin, used as the origin of the drag threshold.
        /// </summary>
        private Coord _editStartDragCell = new Coord();
        private Coord _editCurrentBuildingCell = new Coord();
        /// <summary>
        /// Cell the building stood on before editing began; Building_SetCancel puts the building
        /// back there.
        /// </summary>
        private Coord _editLastCurrentBuildingCell = new Coord();
        private bool _editCanDragBuilding = false;
        /// <summary>
        /// Offset from the footprint's cell centre to the touch point, subtracted while dragging so
        /// the building keeps its grip point under the finger instead of snapping.
        /// </summary>
        private Vector3 _editDragOffset = Vector3.zero;

        private Ray _currentRay;
        private RaycastHit _currentHitInfo;

        private CityManager _cityManager;
        private int _tutorialLayer;
        private const string _placeholderBuildingTag = "Placeholder";
        /// <summary>
        /// True only between AcquireBuilding being called and the matching non-bank
        /// NewBuildingMessage being accepted.
        /// </summary>
        private bool _adquireItemWaitForServer = false;

        /// <summary>
        /// Pending coroutine from ChangeState, kept so a newer request can stop it.
        /// </summary>
        private Coroutine _stateCR;

        #endregion
        #region Monobehaviour

        // Use this for initialization
        [UsedImplicitly]
        void Start()
        {
            // Everything resolved here is used by the message handlers, so Start must run before
            // any of the messages below can be handled.
            _inventoryFacade = ServiceFactory.Instance.Resolve<InventoryFacade>();
            _cityFacade = ServiceFactory.Instance.Resolve<CityFacade>();
            _cityManager = GetComponent<CityManager>();
            // The raw layer index is kept as well as the mask, because Upgrade_SelectBuilding
            // compares it with GameObject.layer.
            _tutorialLayer = LayerMask.NameToLayer("Tutorial Highlight");
            _groundRayMask = 1 << LayerMask.NameToLayer("Ground");
            _tutorialRayMask = 1 << _tutorialLayer;
            _buildingRayMask = 1 << LayerMask.NameToLayer("Building");

            _currentBuilding = null;
            _editCanDragBuilding = false;

            // The indicator is created far below the map so it stays out of view until a placement
            // moves it, and it is parented to this object.
            _goIndicator = (Instantiate(Indicator,  new Vector3(0, -10000, 0), MatrixBase.MatrixOrientation.rotation) as GameObject).GetComponent<MatrixIndicator>();
            _goIndicator.transform.localScale = Vector3.one * 1f;
            _goIndicator.transform.parent = transform;


            // Each listener added here is removed in OnDestroy; EventStartDragging and
            // EventEdit_StartEdit go to two different Edit_StartEditBuilding overloads.
            MessageRouter.AddListener<RestoreHouseMessage>(RestoreBuilding);
            MessageRouter.AddListener<EventBeginTouch>(Building_SetTemporaryStartPosition);
            MessageRouter.AddListener<EventDragging>(Building_SetTemporaryPosition);
            MessageRouter.AddListener<EventEndDragging>(Event_SetTemporaryEndPosition);
            MessageRouter.AddListener<BuildingPlacementResultMessage>(OnBuildingPlacementResultMessageReceived);
            MessageRouter.AddListener<NewBuildingMessage>(Building_AdquireItemReceived);
            MessageRouter.AddListener<EventStartDragging>(Edit_StartEditBuilding);
            MessageRouter.AddListener<EventEdit_StartEdit>(Edit_StartEditBuilding);
            MessageRouter.AddListener<EventTapping>(OnEventTappingReceived);
            MessageRouter.AddListener<FocusCameraOnHouseMessage>(FocusCameraOnHouse);
        }

        private void OnEventTappingReceived(EventTapping obj) 
        {
            // Taps are handled only while no placement or edit is in progress.
            if (CurrentState == CityEditState.None)
            {
                Edit_ChangeBuilding(obj);
                Upgrade_SelectBuilding(obj);
            }
        }

        [UsedImplicitly]
        void OnDestroy()
        {
            // Mirrors Start, so a destroyed CityEdit stops receiving router messages.
            MessageRouter.RemoveListener<RestoreHouseMessage>(RestoreBuilding);
            MessageRouter.RemoveListener<EventBeginTouch>(Building_SetTemporaryStartPosition);
            MessageRouter.RemoveListener<EventDragging>(Building_SetTemporaryPosition);
            MessageRouter.RemoveListener<EventEndDragging>(Event_SetTemporaryEndPosition);
            MessageRouter.RemoveListener<BuildingPlacementResultMessage>(OnBuildingPlacementResultMessageReceived);
            MessageRouter.RemoveListener<NewBuildingMessage>(Building_AdquireItemReceived);
            MessageRouter.RemoveListener<EventStartDragging>(Edit_StartEditBuilding);
            MessageRouter.RemoveListener<EventEdit_StartEdit>(Edit_StartEditBuilding);
            MessageRouter.RemoveListener<EventTapping>(OnEventTappingReceived);
            MessageRouter.RemoveListener<FocusCameraOnHouseMessage>(FocusCameraOnHouse);
        }

        #endregion

        #region Building Behaviours

        

        /// <summary>
        /// Rebuilds a building from its game item id: it either places it anew at a free cell or,
        /// when CityManager already holds it, re-commits it at its current cell with no
        /// confirmation step.
        /// </summary>
        private void RestoreBuilding(RestoreHouseMessage evt)
        {
            // Everything below depends on the touch camera, so the request is dropped when there
            // is none.
            if (TouchCamera.TouchCameraInst == null)
            {
                return;
            }

            GIBuilding gIBuilding = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(evt.GameItemID, GameItemType.Unknown) as GIBuilding;
            if (gIBuilding == null)
            {
                Debug.LogErrorFormat("[CityEdit] Trying to restore an invalid building! ID={0}", evt.GameItemID);
                return;
            }

            // Recorded before BuildBuildings so the callback, which may run later, can check
            // whether a cancel happened in between.
            _newBuildingData.GameItemId = evt.GameItemID;
            _newBuildingData.state = NewBuildingData.BuildingState.Unconfirmed;

            _cityFacade.BuildBuildings(evt.GameItemID, (id, obj) =>
            {
                GIBuilding newBuildingItem = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(id, GameItemType.Unknown) as GIBuilding;
                if (newBuildingItem == null)
                    return;

                Building finalBuilding = _cityManager.Find(id);
                // A real, non-placeholder asset arriving after a cancel is torn down, and the
                // tracking is reset for the next restore.
                if (obj.IsPlaceholderBuilding == false && _newBuildingData.state == NewBuildingData.BuildingState.Cancelled)
                {
                    _cityFacade.DestroyCityAsset(_newBuildingData.GameItemId);
                    _cityFacade.DestroyCityEntity(_newBuildingData.GameItemId);
                    _newBuildingData.GameItemId = null;
                    _newBuildingData.state = NewBuildingData.BuildingState.Unconfirmed;
                    return;
                }

                
                // Only the first related region is used, for both the region config and the
                // matrix.
                RegionConfig finalRegionConfig = _cityManager.RegionSetup.GetRegion(newBuildingItem.RelatedRegionList[0]);
                var matrix = _cityManager.GetRegion(newBuildingItem.RelatedRegionList[0]).RegionMatrix;

                // A building new to the city needs a cell: houses try their default coordinate,
                // and the bank starts from the region's bank position.
                if (CurrentState == CityEditState.None && finalBuilding == null)
                {
                    GIHouseBuilding house = newBuildingItem as GIHouseBuilding;
                    Vector3 targetPosition = house == null ? finalRegionConfig.BankPosition : new Vector3(house.DefaultCoord.X, 0, house.DefaultCoord.Z);

                    if(house != null)
                    {
                        // Houses are tested with a square GridSize footprint, cast to int, rather
                        // than the asset's collision size; the spiral search runs only when the
                        // default cell is blocked.
                        float gridSize = _cityManager.GridSize;
                        _editCurrentBuildingCell = house.DefaultCoord;
                        if(!matrix.CanPlace(_editCurrentBuildingCell.X, _editCurrentBuildingCell.Z, (int)gridSize, (int)gridSize))
                        {
                            _editCurrentBuildingCell = Spiral(matrix, _editCurrentBuildingCell.X, _editCurrentBuildingCell.Z, (int)gridSize, (int)gridSize);
                        }
                    } else
                    {
                        // For the bank the cell comes from the world position and the spiral
                        // search always runs, using the asset's collision width and height.
                        matrix.GetCellPosition(targetPosition, out _editCurrentBuildingCell);
                        _editCurrentBuildingCell = Spiral(matrix, _editCurrentBuildingCell.X, _editCurrentBuildingCell.Z, obj.Definitions.CollisionWidth, obj.Definitions.CollisionHeight);
                    }

                    // The camera is moved to the chosen cell before the preview appears.
                    var position = matrix.GetMatrixCellPosition(_editCurrentBuildingCell);
                    _evtMoveTo.position = new Vector2(position.x, position.z);
                    MessageRouter.RaiseMessage(_evtMoveTo);
                }

                // An existing building keeps its own cell, which overrides anything picked above.
                if (finalBuilding != null)
                {
                    _editCurrentBuildingCell = finalBuilding.Collision.Cell;
                }
                // fakeAdd is true for an existing building, which leaves the UI state alone
                // because the placement is confirmed at once below.
                Event_SetStateAdd(obj, _editCurrentBuildingCell, id, null, finalBuilding != null);

                // The confirmation goes through OnBuildingPlacementResultMessageReceived into the
                // Editing branch of Building_SetFinal, which saves the position and re-adds the
                // building.
                if (finalBuilding != null)
                {
                    CurrentState = CityEditState.Editing;
                    MessageRouter.RaiseMessage(new BuildingPlacementResultMessage { HasConfirmed = true });
                }
            });
        }

        /// <summary>
        /// Walks a square spiral outward from (startX, startZ) and returns the first cell where the
        /// footprint fits inside 0..800 on both axes and CanPlace agrees; it returns the start cell
        /// if nothing fits.
        /// </summary>
        public static Coord Spiral(MatrixBase mtx, int startX, int startZ, int cols, int rows)
        {
            const int matrixSize = 800;
            int curX = 0, curZ = 0;

            // The loop allows up to 800 * 800 = 640,000 steps.
            for(int i = 0, imax = Mathf.Max(matrixSize, matrixSize) * Mathf.Max(matrixSize, matrixSize); i < imax; ++i)
            {
                var iX = startX + curX;
                var iZ = startZ + curZ;
                // Bounds are checked first, so CanPlace is never asked about a footprint that runs
                // past the 800-cell edge.
                if(iX >= 0 && iX + cols <= matrixSize && iZ >= 0 && iZ + rows <= matrixSize 
                    && mtx.CanPlace(iX, iZ, rows, cols))
                {
                    return new Coord { X = iX, Z = iZ };
                }

                // Offsets visited from (0,0) run (1,0), (1,-1), (0,-1), (-1,-1), (-1,0), (-1,1),
                // (0,1), (1,1), (2,1), (2,0) and onward: X steps while |curX| <= |curZ|, otherwise
                // Z steps, which turns the path at each corner.
                if(Mathf.Abs(curX) <= Mathf.Abs(curZ) && (curX != curZ || curX >= 0))
                {
                    curX += curZ >= 0 ? 1 : -1;
                } else
                {
                    curZ += curX >= 0 ? -1 : 1;
                }
            }

            // When no cell fits, the caller gets the start cell even though it may be blocked.
            return new Coord { X = startX, Z = startZ };
        }

        /// <summary>
        /// Creates the preview for building at cell, switches CurrentState to Building, and shows
        /// the grid, the indicator and the confirmation window with the initial validity.
        /// </summary>
        private void Event_SetStateAdd(BuildingAssetInstance building, Coord cell, string itemId, string playerItemId, bool fakeAdd = false)
        {
            GIBuilding gIBuilding = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(itemId, GameItemType.Building) as GIBuilding;
            MatrixBase matrix = _cityManager.GetRegion(gIBuilding.RelatedRegionList[0]).RegionMatrix;
            matrix.MatrixVisibility = true;

            Vector3 initialBuildingPos = Vector3.zero;
            // If a new-item preview is already up, its world position and current cell are kept
            // and the old preview is destroyed, so swapping assets does not move the building.
            if (CurrentState == CityEditState.Building && _currentBuilding != null)
            {
                initialBuildingPos = _currentBuilding.transform.position - matrix.GetMatrixVector(_currentBuilding.GetComponent<RegionDefinitions>().Offset);
                cell = _editCurrentBuildingCell;
                Destroy(_currentBuilding);
            }

            _editCurrentBuilding = building;
            _editCurrentItemId = itemId;
            _editCurrentPlayerItemId = playerItemId;
            CurrentState = CityEditState.Building;

            // Spawned far below the map and moved into place further down.
            _currentBuilding = (Instantiate(_editCurrentBuilding.Building, new Vector3(0, -10000, 0),
                MatrixBase.MatrixOrientation.rotation)
                as GameObject);

            // The source asset is hidden; only the clone is shown while editing.
            building.Building.SetActive(false);
            _currentBuilding.SetActive(true);

            _currentBuilding.GetComponent<Animator>().SetTrigger(_buildingStateInit);
            _currentBuilding.transform.parent = transform;

            // The indicator is sized to the footprint before Set fills in each cell's state.
            _goIndicator.Fill(_editCurrentBuilding.Definitions.CollisionWidth, _editCurrentBuilding.Definitions.CollisionHeight);

            MessageRouter.RaiseMessage(_evtForceDraggingImmediate);

            _editCurrentBuildingCell = cell;

            // Vector3.zero means no earlier preview position was kept, so the position is taken
            // from the cell instead.
            if (initialBuildingPos == Vector3.zero)
            {
                initialBuildingPos = matrix.GetMatrixCellPosition(cell);
            }
            
            // The asset's Definitions.Offset, turned into a matrix vector, shifts the model from
            // the cell origin, while the indicator below stays at the cell origin.
            _currentBuilding.transform.position = initialBuildingPos + matrix.GetMatrixVector(_editCurrentBuilding.Definitions.Offset);

            // Raised by 0.01 so the indicator sits just above the ground plane.
            _goIndicator.transform.position = initialBuildingPos + Vector3.up * 0.01f;

            CellState[,] matrixOut;
            var test = new BuildingCollider(_editCurrentBuildingCell,
                _editCurrentBuilding.Definitions.CollisionWidth, _editCurrentBuilding.Definitions.CollisionHeight);
            // ValidPosition returns overall validity and fills matrixOut with the per-cell states
            // that the indicator shows.
            var valid = matrix.ValidPosition(test, out matrixOut);
            _goIndicator.Set(matrixOut);

            _goIndicator.ShowArrows(false);

            // The confirmation window receives the validity so it can reflect whether placement is
            // allowed.
            _evtEditWindowSetVisibity.IsValidPosition = valid;
            _evtEditWindowSetVisibity.IsVisible = true;
            MessageRouter.RaiseMessage(_evtEditWindowSetVisibity);

            // The preview's collider is destroyed so it cannot be treated as a placed building.
            Destroy(_currentBuilding.GetComponent<Collider>());

            // A normal placement waits for the user in PLACEMENT_CONFIRMATION; a fake add skips it
            // because RestoreBuilding confirms right away.
            if (!fakeAdd)
            {
                UIManager.Instance.ChangeState("PLACEMENT_CONFIRMATION");
            }
            SoundManager.Instance.PlaySound(_evtFxPlacement);
        }

        /// <summary>
        /// Arms dragging only when the touch lands inside the current preview's footprint, and
        /// records how far the grip point lies from the footprint's cell centre.
        /// </summary>
        private void Building_SetTemporaryStartPosition(EventBeginTouch evt)
        {
           if(!_currentBuilding)
            {
                return;
            }

            if (CurrentState != CityEditState.Building &&
                CurrentState != CityEditState.Editing)
            {
                return;
            }

            if (TouchCamera.TouchCameraInst == null)
            {
                return;
            }

            _currentRay = TouchCamera.TouchCameraInst.TargetCamera.ScreenPointToRay(evt.ScreenCoord);
            if (!Physics.Raycast(_currentRay, out _currentHitInfo, Mathf.Infinity, _groundRayMask))
            {
                return;
            }
            
            var bc = new BuildingCollider(_editCurrentBuildingCell,
                        _editCurrentBuilding.Definitions.CollisionWidth, _editCurrentBuilding.Definitions.CollisionHeight);
            // Each region's matrix converts the hit point to a cell, and the first region whose
            // cell lies inside the footprint wins.
            foreach (RegionManager regionManager in _cityManager.Regions)
            {
                var matrix = regionManager.RegionMatrix;
                matrix.GetCellPosition(_currentHitInfo.point, out _editStartDragCell);
                if(bc.IsColliding(_editStartDragCell))
                {
                    var currMatrixPosition = matrix.GetMatrixCellCenter(_editCurrentBuildingCell, _editCurrentBuilding.Definitions.Offset);
                    // Stored so drag positions can be shifted back by this offset.
                    _editDragOffset = new Vector3(_currentHitInfo.point.x, 0, _currentHitInfo.point.z) - currMatrixPosition;
                    _editCanDragBuilding = true;
                    MessageRouter.RaiseMessage(_evtForceDraggingImmediate);
                    break;
                }
            }
        }

        /// <summary>
        /// Moves the preview while dragging, once the drag has passed the cell threshold, and
        /// scrolls the camera when the finger is near a screen edge.
        /// </summary>
        private void Building_SetTemporaryPosition(EventDragging evt)
        {
            if (!_editCanDragBuilding)
            {
                return;
            }

            if (!_currentBuilding)
            {
                return;
            }

            if (TouchCamera.TouchCameraInst == null)
            {
                return;
            }

            _currentRay = TouchCamera.TouchCameraInst.TargetCamera.ScreenPointToRay(evt.ScreenCoord);
            if (!Physics.Raycast(_currentRay, out _currentHitInfo, Mathf.Infinity, _groundRayMask))
            {
                return;
            }

            GIBuilding gIBuilding = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(_editCurrentItemId, GameItemType.Building) as GIBuilding;
            if (gIBuilding == null)
            {
                return;
            }

            var matrix = _cityManager.GetRegion(gIBuilding.RelatedRegionList[0]).RegionMatrix;

            Coord cellPosition;
            matrix.GetCellPosition(_currentHitInfo.point, out cellPosition);
            // Example: from start cell (10,10), cell (11,10) is distance 1 and only refreshes the
            // grip offset, while (11,11) is distance 2 and moves the building.
            if (Mathf.Abs(cellPosition.X - _editStartDragCell.X) + Mathf.Abs(cellPosition.Z - _editStartDragCell.Z) < _startDragCellDistance)
            {
                var currMatrixPosition = matrix.GetMatrixCellCenter(_editCurrentBuildingCell, _editCurrentBuilding.Definitions.Offset);
                _editDragOffset = new Vector3(_currentHitInfo.point.x, 0, _currentHitInfo.point.z) - currMatrixPosition;
                return;
            }

            // The grip offset and the model offset are removed before snapping, so
            // _editCurrentBuildingCell receives the footprint's origin cell.
            Vector3 matrixPosition = matrix.GetMatrixPosition(_currentHitInfo.point - _editDragOffset - matrix.GetMatrixVector(_editCurrentBuilding.Definitions.Offset), out _editCurrentBuildingCell);

            _currentBuilding.transform.position = matrixPosition + matrix.GetMatrixVector(_editCurrentBuilding.Definitions.Offset);

            _goIndicator.transform.position = matrixPosition + Vector3.up * 0.01f;

            CellState[,] matrixOut;
            var test = new BuildingCollider(_editCurrentBuildingCell,
                        _editCurrentBuilding.Definitions.CollisionWidth, _editCurrentBuilding.Definitions.CollisionHeight);
            matrix.ValidPosition(test, out matrixOut);
            _goIndicator.Set(matrixOut);
            _goIndicator.ShowArrows(true);

            // The confirmation window is hidden while the building is moving, and drag-end shows
            // it again.
            _evtEditWindowSetVisibity.IsValidPosition = false;
            _evtEditWindowSetVisibity.IsVisible = false;
            MessageRouter.RaiseMessage(_evtEditWindowSetVisibity);

            UIManager.Instance.ChangeState("BUILDING_PLACEMENT");

            Vector2 s;
            // Example with width 1000 and Margin 0.2: half is 500 and the band starts 400 from
            // centre; x = 950 gives 450 - 400 = 50, so it scrolls, while x = 600 gives a negative
            // value clamped to 0.
            s.x = Mathf.Max(0.0f, Mathf.Abs(evt.ScreenCoord.x - Screen.width / 2.0f) - (Screen.width / 2.0f) * (1.0f - Margin));
            s.y = Mathf.Max(0.0f, Mathf.Abs(evt.ScreenCoord.y - Screen.height / 2.0f) - (Screen.height / 2.0f) * (1.0f - Margin));
            if (s == Vector2.zero)
            {
                return;
            }
            // Each axis becomes -1, 0 or 1 against the side of the screen that was touched, and
            // normalising keeps diagonal scrolling at the same speed.
            s.x = s.x > 0.0f ? -Mathf.Sign(evt.ScreenCoord.x - Screen.width / 2.0f) : 0.0f;
            s.y = s.y > 0.0f ? -Mathf.Sign(evt.ScreenCoord.y - Screen.height / 2.0f) : 0.0f;
            s.Normalize();

            // Example: 0.025 * 1080 * 0.016 gives about 0.43 per frame, scaled by the unit
            // direction.
            _evtMoveConstant.WorldDelta = s * ScrollSpeed * Screen.height * Time.deltaTime;
            MessageRouter.RaiseMessage(_evtMoveConstant);
        }

        /// <summary>
        /// Snaps the preview and the indicator to the last computed cell, re-checks validity, and
        /// shows the confirmation window again.
        /// </summary>
        private void Event_SetTemporaryEndPosition(EventEndDragging evt)
        {
            if (!_editCanDragBuilding)
            {
                return;
            }

            if (!_currentBuilding)
            {
                return;
            }

            GIBuilding gIBuilding = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(_editCurrentItemId, GameItemType.Building) as GIBuilding;
            if (gIBuilding == null)
            {
                return;
            }
            var matrix = _cityManager.GetRegion(gIBuilding.RelatedRegionList[0]).RegionMatrix;

            Vector3 matrixPosition = matrix.GetMatrixCellPosition(_editCurrentBuildingCell);
            _currentBuilding.transform.position = matrixPosition + matrix.GetMatrixVector(_editCurrentBuilding.Definitions.Offset);

            _goIndicator.transform.position = matrixPosition + Vector3.up * 0.01f;

            CellState[,] matrixOut;
            var test = new BuildingCollider(_editCurrentBuildingCell,
                        _editCurrentBuilding.Definitions.CollisionWidth, _editCurrentBuilding.Definitions.CollisionHeight);
            var valid = matrix.ValidPosition(test, out matrixOut);
            _goIndicator.Set(matrixOut);
            _goIndicator.ShowArrows(false);

            _evtEditWindowSetVisibity.IsValidPosition = valid;
            _evtEditWindowSetVisibity.IsVisible = true;
            MessageRouter.RaiseMessage(_evtEditWindowSetVisibity);

            UIManager.Instance.ChangeState("PLACEMENT_CONFIRMATION");
            SoundManager.Instance.PlaySound(_evtFxPlacement);

            // Cleared last, so the next drag needs a fresh touch-begin inside the footprint.
            _editCanDragBuilding = false;
        }

        /// <summary>
        /// Commits the current preview according to CurrentState.
        /// </summary>
        private void Building_SetFinal()
        {
            switch (CurrentState)
            {
                case CityEditState.Building:      
                    // Set before AcquireBuilding so that a NewBuildingMessage raised for this
                    // acquisition is accepted by Building_AdquireItemReceived.
                    _adquireItemWaitForServer = true;
                    if (_inventoryFacade.AcquireBuilding(_editCurrentItemId, 
                                                        _editCurrentBuildingCell.X, 
                                                        0, 
                                                        _editCurrentBuildingCell.Z))
                    {
                        // On success the building is added at the chosen cell and the edit is
                        // closed; on failure the flag is cleared and the preview stays open.
                        _cityManager.AddBuilding(_editCurrentBuildingCell, _editCurrentBuilding, _editCurrentPlayerItemId);
                        SoundManager.Instance.PlaySound(_evtFxPlacementconfirm);
                        Behaviour_EndBuilding();
                        _newBuildingData.state = NewBuildingData.BuildingState.Confirmed;
                    } else
                    {
                        _adquireItemWaitForServer = false;
                    }
                    break;
                case CityEditState.Editing:
                    // Moving an existing building saves the new position through the inventory and
                    // re-adds it locally without waiting for a result.
                    _inventoryFacade.UpdatePlayerHousePosition(_editCurrentPlayerItemId, 
                                                                _editCurrentBuildingCell.X, 
                                                                0, 
                                                                _editCurrentBuildingCell.Z, null, null);
                    _cityManager.AddBuilding(_editCurrentBuildingCell, _editCurrentBuilding, _editCurrentPlayerItemId);
                    Behaviour_EndBuilding();
                    break;
                // No preview exists in these states, so there is nothing to commit.
                case CityEditState.None:
                case CityEditState.Upgrading:
                case CityEditState.Remove:
                    break;
                default:
                    Debug.LogWarning("CityEdit::Building_SetFinal : unexpected state " + CurrentState);
                    break;
            }
        }

        /// <summary>
        /// Handles the server's announcement of a new item; banks are built straight at their
        /// region's bank position, and other items only finish a pending acquire.
        /// </summary>
        private void Building_AdquireItemReceived(NewBuildingMessage evt)
        {
            if (evt.NewItem is PlayerItemBuildingBank)
            {
                // A bank whose region has no config is ignored.
                BankDataInfo bank = ServiceFactory.Instance.Resolve<BankFacade>().GetBankById(evt.NewItem.ItemId);
                RegionConfig regionData = _cityManager.RegionSetup.GetRegion(bank.RegionId);
                if (regionData != null)
                {
                    _cityFacade.BuildBuildings(evt.NewItem.ItemId, (id, obj) =>
                    {
                        Coord cordPosition;
                        _cityManager.GetRegion(bank.RegionId).RegionMatrix.GetCellPosition(regionData.BankPosition, out cordPosition);
                        _cityManager.AddBuilding(cordPosition, obj, id);
                        // NewBuildingReadyMessage is raised on the next frame, after the building
                        // has been added.
                        EventProxy.InvokeNextFrame(() =>
                        {
                            MessageRouter.RaiseMessage(new NewBuildingReadyMessage(evt));
                        });

                    }, true);
                }
            }
            else
            {
                // Without a pending acquire the message is not for this editor's preview.
                if (_adquireItemWaitForServer == false)
                    return;
                _editCurrentPlayerItemId = evt.NewItem.PlayerItemId;
                _adquireItemWaitForServer = false;
                EventProxy.InvokeNextFrame(() =>
                {
                    MessageRouter.RaiseMessage(new NewBuildingReadyMessage(evt));
                });
            }
        }

        /// <summary>
        /// Abandons the current placement; an edited building goes back to the cell it had before
        /// the edit.
        /// </summary>
        private void Building_SetCancel()
        {
            if (CurrentState != CityEditState.Building && CurrentState != CityEditState.Editing)
            {
                return;
            }

            if (CurrentState == CityEditState.Editing)
            {
                // The building was removed from CityManager when editing began, so it must be
                // re-added or it would vanish.
                _cityManager.AddBuilding(_editLastCurrentBuildingCell, _editCurrentBuilding, _editCurrentPlayerItemId);
            }

            // Lets RestoreBuilding's callback tear down an asset that arrives after the cancel.
            _newBuildingData.state = NewBuildingData.BuildingState.Cancelled;
            
            Behaviour_EndBuilding();
        }

        /// <summary>
        /// Removes the preview and parks the indicator, then hides the grid and resets CurrentState
        /// to None.
        /// </summary>
        private void Behaviour_EndBuilding()
        {
            Destroy(_currentBuilding);
            _goIndicator.transform.position = new Vector3(0, -10000, 0);

            GIBuilding gIBuilding = ServiceFactory.Instance.Resolve<GameItemFacade>().GetGameItemById(_editCurrentItemId, GameItemType.Building) as GIBuilding;
            // If the item cannot be resolved, the grid stays visible and CurrentState keeps its
            // value.
            if(gIBuilding == null)
            {
                return;
            }

            MatrixBase matrix = _cityManager.GetRegion(gIBuilding.RelatedRegionList[0]).RegionMatrix;
            matrix.MatrixVisibility = false;

            CurrentState = CityEditState.None;
        }

        /// <summary>
        /// Starts moving an existing building when a drag begins on it; banks, buildings with no
        /// player item and placeholders are skipped.
        /// </summary>
        private void Edit_StartEditBuilding(EventStartDragging evt)
        {
            if (!CanStartState())
            {
                return;
            }

            if (TouchCamera.TouchCameraInst == null)
            {
                return;
            }

            _currentRay = TouchCamera.TouchCameraInst.TargetCamera.ScreenPointToRay(evt.ScreenCoord);
            if (!Physics.Raycast(_currentRay, out _currentHitInfo, Mathf.Infinity, _groundRayMask))
            {
                return;
            }

            var cell = MatrixBase.GetCell(_currentHitInfo.point);
            var building = _cityManager.GetBuildingByPosition(cell);
            // MatrixBase.GetCell converts the ground hit to the cell used for the building lookup.
            if (building == null || building.PlayerItem == null || building.PlayerItem is PlayerItemBuildingBank)
                return;

            // A building with no Target is removed from the Buildings map by id and the edit still
            // goes ahead; a placeholder-tagged target ends it.
            if (building.Target == null)
                _cityManager.Buildings.Remove(building.GameItem.Id);
            else if (building.Target.tag.Equals(_placeholderBuildingTag))
                return;

            if (SpamBlocker.IsSpamFree() == false)
                return;

            Building editing;
            // The building leaves CityManager before the preview appears, so its cells are free
            // while it is being dragged.
            if(!_cityManager.RemoveBuilding(cell, out editing))
            {
                return;
            }

            // Event_SetStateAdd sets CurrentState to Building, so it is set to Editing afterwards,
            // and the original cell is kept for drag start and for cancel.
            _cityFacade.BuildBuildings(editing.GameItem.Id, (id, obj) =>
            {
                Event_SetStateAdd(obj, editing.Collision.Cell, editing.GameItem.Id, editing.PlayerItem.PlayerItemId);
                _editLastCurrentBuildingCell = _editStartDragCell = editing.Collision.Cell;
                CurrentState = CityEditState.Editing;

                UIManager.Instance.ChangeState("PLACEMENT_CONFIRMATION");

                // The original scene object is hidden rather than destroyed, so a cancel can
                // restore it.
                editing.Target.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Starts editing from a message that names the item; the cell comes from _currentHitInfo,
        /// which holds whatever the most recent raycast in this class hit.
        /// </summary>
        private void Edit_StartEditBuilding(EventEdit_StartEdit evt)
        {
            if (TouchCamera.TouchCameraInst == null)
            {
                return;
            }

            Building editing;
            if (!_cityManager.RemoveBuilding(evt.ItemId, out editing))
            {
                return;
            }

            _cityFacade.BuildBuildings(editing.GameItem.Id, (id, obj) =>
            {
                MatrixBase matrix = editing.Manager.RegionMatrix;
                matrix.GetCellPosition(_currentHitInfo.point - matrix.GetMatrixVector(obj.Definitions.Offset), out _editCurrentBuildingCell);
                
                Event_SetStateAdd(obj, _editCurrentBuildingCell, editing.GameItem.Id, editing.PlayerItem.PlayerItemId);
                _editLastCurrentBuildingCell = _editStartDragCell = _editCurrentBuildingCell;
                CurrentState = CityEditState.Editing;

                UIManager.Instance.ChangeState("PLACEMENT_CONFIRMATION");

                editing.Target.gameObject.SetActive(false);
            });

        }

        /// <summary>
        /// While editing, a tap on another valid building commits the current one and starts
        /// editing the tapped one.
        /// </summary>
        private void Edit_ChangeBuilding(EventTapping evt)
        {
            if (CurrentState != CityEditState.Editing)
            {
                return;
            }

            if (!_currentBuilding)
            {
                return;
            }

            if (TouchCamera.TouchCameraInst == null)
            {
                return;
            }

            _currentRay = TouchCamera.TouchCameraInst.TargetCamera.ScreenPointToRay(evt.ScreenCoord);
            if (!Physics.Raycast(_currentRay, out _currentHitInfo, Mathf.Infinity, _groundRayMask))
            {
                return;
            }

            Building buildingClick = _cityManager.GetBuildingByPosition(MatrixBase.GetCell(_currentHitInfo.point));
            
            if (buildingClick == null)
            {
                return;
            }

            CellState[,] stateOut;
            // The tapped building must currently stand in a valid position in its own region.
            if (!buildingClick.Manager.RegionMatrix.ValidPosition(buildingClick.Collision, out stateOut))
            {
                return;
            }

            // A tap on the preview itself is ignored.
            if (_currentHitInfo.collider.gameObject.GetInstanceID() == _currentBuilding.GetInstanceID())
            {
                return;
            }

            // The current edit is committed through the Editing branch before the next building is
            // removed.
            Building_SetFinal();

            Building editing;
            // The tapped building is removed by the cell of the hit collider's own transform, not
            // by the hit point.
            if (!_cityManager.RemoveBuilding(MatrixBase.GetCell(_currentHitInfo.collider.gameObject.transform.position), out editing))
            {
                return;
            }

            _cityFacade.BuildBuildings(editing.GameItem.Id, (id, obj) =>
            {
                Event_SetStateAdd(obj, editing.Collision.Cell, editing.GameItem.Id, editing.PlayerItem.PlayerItemId);
                _editLastCurrentBuildingCell = _editStartDragCell = editing.Collision.Cell;
                CurrentState = CityEditState.Editing;
                // The old scene object is destroyed, and the source asset that Event_SetStateAdd
                // hid is shown again.
                Destroy(editing.Target.gameObject);
                obj.Building.SetActive(true);
            });
        }

        /// <summary>
        /// The single exit point for a placement, raised by the confirmation UI and also by
        /// RestoreBuilding.
        /// </summary>
        private void OnBuildingPlacementResultMessageReceived(BuildingPlacementResultMessage obj)
        {
            if (obj.HasConfirmed)
            {
                Building_SetFinal();
            }
            else
            {
                Building_SetCancel();
            }
        }

        #endregion

        #region House Upgrade Behaviours

        /// <summary>
        /// Selects a house or a bank from a tap or from an explicit ItemId, then moves the camera
        /// and switches the UI.
        /// </summary>
        private void Upgrade_SelectBuilding(EventTapping evt)
        {
            if (!CanStartState())
            {
                return;
            }
            
            Building buildingClick;
            if (string.IsNullOrEmpty(evt.ItemId))
            {
                // Taps over UI are ignored unless a tutorial step is active.
                if(EventSystem.current != null && EventSystem.current.IsPointerOverGameObject() && !TutorialManagerV2.Instance.StepActive)
                    return;

                if (TouchCamera.TouchCameraInst == null)
                {
                    return;
                }

                _currentRay = TouchCamera.TouchCameraInst.TargetCamera.ScreenPointToRay(evt.ScreenCoord);
                // Only the building and tutorial layers are hit, and the lookup uses the cell of
                // the hit object's position.
                if (!Physics.Raycast(_currentRay, out _currentHitInfo, Mathf.Infinity, (_buildingRayMask|_tutorialRayMask)))
                {
                    return;
                }

                buildingClick = _cityManager.GetBuildingByPosition(MatrixBase.GetCell(_currentHitInfo.transform.position));
                if ( buildingClick == null )
                    return;
            }
            else
            {
                buildingClick = _cityManager.Find(evt.ItemId);
                if ( buildingClick == null )
                    return;
            }

            // Until the tutorial is completed, only buildings on the tutorial highlight layer can
            // be selected.
            if (!ServiceFactory.Instance.Resolve<TutorialFacade>().IsTutorialCompleted() && buildingClick.Meshdata.layer != _tutorialLayer)
            {
                return;
            }

            // Banks bypass the spam blocker; other buildings need SpamBlocker to allow the tap.
            if (SpamBlocker.IsSpamFree() == false && buildingClick.GameItem.SubType != EBuildingSubtype.Bank)
                return;

            // Nothing is selected unless the player owns an item for the building's first region.
            if (_inventoryFacade.HasRegionPlayerItem(buildingClick.GameItem.RelatedRegionList[0]) == false)
                return;

            _cityFacade.SelectCityItemByGameItemId(buildingClick.GameItem.Id);

            // The bank's UI change goes through ChangeState, which waits for the end of the frame,
            // while houses switch state at once.
            if (buildingClick.GameItem.SubType == EBuildingSubtype.Bank)
            {
                ServiceFactory.Instance.Resolve<BankFacade>().SelectBank(buildingClick.GameItem.Id);

                _evtMoveTo.position = new Vector2(buildingClick.Target.position.x + _bankXOffset, buildingClick.Target.position.z + _bankZOffset);
                _evtMoveTo.position = CityBuilderUtils.AppendAspectRatioDependentCameraOffset(_evtMoveTo.position);
                MessageRouter.RaiseMessage(_evtMoveTo);

                _evtZoomTo.zoom = _bankZoomOffset;
                MessageRouter.RaiseMessage(_evtZoomTo);

                // frame delayed
                ChangeState("BANK_INFO");
            }
            else
            {
                // Houses use the same camera move as FocusCameraOnHouseMessage, with the house
                // offsets.
                UIManager.Instance.ChangeState("BUILDING_SELECTED", false, true);
                FocusCameraOnHouse(buildingClick.Target);
            }
        }

        private void FocusCameraOnHouse(FocusCameraOnHouseMessage msg)
        {
            FocusCameraOnHouse(msg.TargetHouse.transform);
        }

        /// <summary>
        /// Sends the camera to the house position plus the house offsets, adjusted for aspect
        /// ratio, then applies the house zoom.
        /// </summary>
        private void FocusCameraOnHouse(Transform houseTransform)
        {
            _evtMoveTo.position = new Vector2(houseTransform.position.x + _houseXOffset, houseTransform.position.z + _houseZOffset);
            _evtMoveTo.position = CityBuilderUtils.AppendAspectRatioDependentCameraOffset(_evtMoveTo.position);
            MessageRouter.RaiseMessage(_evtMoveTo);

            _evtZoomTo.zoom = _houseZoomOffset;
            MessageRouter.RaiseMessage(_evtZoomTo);
            
        }

        /// <summary>
        /// A pending UI change is stopped first, so only the most recent request is applied.
        /// </summary>
        private void ChangeState(string state)
        {
            if(_stateCR != null)
            {
                StopCoroutine(_stateCR);
            }
            _stateCR = StartCoroutine(WaitFrameAndChangeUI(state));
        }

        /// <summary>
        /// Waits until the end of the current frame before switching the UI state.
        /// </summary>
        private IEnumerator WaitFrameAndChangeUI(string state)
        {
            yield return new WaitForEndOfFrame();
            UIManager.Instance.ChangeState(state);
        }

        #endregion

        /// <summary>
        /// When scene_ui is loaded, an edit may start only in the CITY_BUILDER UI state and
        /// CurrentState is not checked; otherwise it needs CurrentState to be None.
        /// </summary>
        public bool CanStartState()
        {
            if (ServiceFactory.Instance.Resolve<PepeSceneManager>().IsSceneLoaded("scene_ui"))
            {
                return UIManagerUtils.IsAtUIState("CITY_BUILDER");
            }
            else
            {
                return CurrentState == CityEditState.None;
            }
        }
    }
}
