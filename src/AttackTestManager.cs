/*
 * Handles touch input for picking and moving armies in a test scene. Each frame it reads the
 * current EasyTouch gesture, raycasts from _camera to pick an Army and keeps the pick in
 * _lastArmySelect. A draggable army shows its helper when picked and again once the pointer moves
 * away from it, while a point army is selected on touch. Static callbacks on Army and Helper let
 * those classes clear the pick.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class AttackTestManager : MonoBehaviour {

	[SerializeField]
	private Army 	_lastArmySelect;
	[SerializeField]
	private Camera 	_camera;

	[SerializeField]
	private GameObject _grid;

	private void Awake () {
		// Every child of _grid must carry a Snap, which is handed the grid's Grid component.
		for (int i = 0; i < _grid.transform.childCount; i++) {
			_grid.transform.GetChild (i).GetComponent<Snap> ().grid = _grid.GetComponent<Grid> ();
		}
	}

	void Start () {
		Army.OnShowOnline = () => {
		};
		Army.ReleaseSelect = () => {
			_lastArmySelect = null;
		};
		Helper.Release = () => {
			_lastArmySelect = null;
		};
	}

	void Update () {
		Gesture gesture = EasyTouch.current;

		if (gesture.type == EasyTouch.EvtType.On_Drag || gesture.type == EasyTouch.EvtType.On_LongTap || gesture.type == EasyTouch.EvtType.On_DragStart || gesture.type == EasyTouch.EvtType.On_TouchDown) {
			if (_lastArmySelect != null && _lastArmySelect.DragType == DragType.DRAGABLE) {
				Vector3 mousePosition = Input.mousePosition;
				// The pointer is projected at the depth between this object and the main camera,
				// and Vector2.Distance drops z, so 0.07 is measured in the x-y plane only.
				Vector3 objectPos = Camera.main.ScreenToWorldPoint (new Vector3 (mousePosition.x, mousePosition.y, transform.position.z - Camera.main.transform.position.z));

				if (Vector2.Distance (objectPos, _lastArmySelect.transform.position) > 0.07f) {
					_lastArmySelect.ShowHelper ();
				}
			}
		} else if (gesture.type == EasyTouch.EvtType.On_TouchUp) {
			if (_lastArmySelect != null && _lastArmySelect.DragType == DragType.DRAGABLE) {
				_lastArmySelect = null;
			}
		}

		// This runs after the drag check, so on a drag frame the helper test above uses the
		// previous pick before the raycast may replace it.
		if (gesture.type == EasyTouch.EvtType.On_TouchStart || gesture.type == EasyTouch.EvtType.On_Drag) {
			Ray ray = _camera.ScreenPointToRay (Input.mousePosition);

			RaycastHit hitInfo;

			if (Physics.Raycast (ray, out hitInfo)) {
				Army army = hitInfo.collider.GetComponent<Army> ();
				if (army != null && army.ArmyClass != ArmyClass.DROP) {
					_lastArmySelect = army;

					switch (army.DragType) {
						case DragType.DRAGABLE : {
								army.ShowHelper ();
							} break;
						case DragType.POINT : {
								army.Select ();
							} break;
					}
				}
			}
		}
	}
}
