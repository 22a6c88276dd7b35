/*
 * Orbits the camera around the object named "Controller". Mouse drag, single-touch drag and
 * keyboard axes add up into inputMove, which Update turns into yaw and pitch every frame. The
 * scroll wheel, Jump held with Vertical, or a two-finger pinch change zoom, the signed distance
 * behind the target. OnGUI keeps the dragging and pinch flags, Update skips any frame where the
 * pointer or a touch is over UI, and Reset clears the accumulated state.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// モデル表示用カメラを制御するコンポーネント
/// </summary>
public sealed class CharacterModelViewerCamera : MonoBehaviour
{

	/// <summary>
	///	ドラッグ中か
	/// </summary>
	bool isDragging = false;
	/// <summary>
	///	ピンチ処理中か
	/// </summary>
	bool isPinched = false;
	/// <summary>
	///	ピンチ時の指の間の距離
	/// </summary>
	float interval = 0f;

	/// <summary>
	/// dragする際の入力座標
	/// </summary>
	Vector3 oldInputPosition = Vector3.zero;

	/// <summary>
	/// ドラッグの移動距離
	/// </summary>
	Vector3 inputMove = Vector3.zero;
	
	/// <summary>
	/// 基本位置
	/// </summary>
	Vector3 defaultCameraPosition;
	
	/// <summary>
	/// カメラ間の距離
	/// </summary>
	float zoom;

	/// <summary>
	/// 軸となるコントローラー
	/// </summary>
	GameObject controller;

	public bool KeyboardControlEnabled{
		get;set;
	}

	/// <summary>
	/// 開始時の命令群
	/// </summary>
	void Start()
	{
		// The starting local z becomes the initial zoom; the clamp below keeps zoom between -40
		// and -1.
		defaultCameraPosition = transform.localPosition; 
		zoom = defaultCameraPosition.z;
		controller = GameObject.Find ("Controller");
	}
	
	/// <summary>
	/// GUI表示
	/// </summary>
	void OnGUI()
	{
		if (Input.GetMouseButtonDown (0)) {
			isDragging = true;
		}
		if (Input.GetMouseButtonUp (0)) {
			isDragging = false;
		}

		if (Input.touchCount == 1 && !isPinched) {
			// With one finger and no pinch, dragging holds only while the current GUI event is
			// MouseDrag.
			isDragging = Event.current.type == EventType.MouseDrag;
		} else if (Input.touchCount == 0) {
			// The pinch flag clears only once every finger is lifted, so the finger left after a
			// pinch does not start a drag.
			isPinched = false;
		}
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		if (UnityEngine.EventSystems.EventSystem.current != null) 
		{
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject () ) 
			{
				return;
			}

			if (Input.touches.Any (x => UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject (x.fingerId)))
			{
				return;
			}
		}

		const float speed = 0.8f;

		if (Input.touchCount < 2)
		{
			// ドラッグした際の移動値を求める
			if (Input.GetMouseButtonDown(0)) {
				oldInputPosition = Input.mousePosition;
			} 
			else if (!Input.GetButton ("Jump") && KeyboardControlEnabled) {
				// Arrow or WASD axes are added once per frame and inverted to match the drag
				// direction; holding Jump routes Vertical to zoom instead.
				inputMove += new Vector3 (-Input.GetAxis ("Horizontal"), -Input.GetAxis ("Vertical"), 0f);
			}
			
			if (isDragging) {
				inputMove += Input.mousePosition - oldInputPosition;
				oldInputPosition = Input.mousePosition;
			}
		}
		
		
		// カメラの位置を回転させてうまくズームするｚ
		float x = Mathf.Repeat(inputMove.x * speed, 360f);
		// Yaw wraps and pitch clamps: inputMove.x = 500 gives 400, wrapped to 40°; inputMove.y =
		// -300 gives 90, clamped to 85°.
		float y = Mathf.Clamp(-inputMove.y * 0.3f, -85f, 85f);
		// マウスのホイールのスクロール値を求める
		float inputZoom;
		if (Input.touchCount == 2) 
		{
			isPinched = true;
			
			if (Input.touches [0].phase == TouchPhase.Began || Input.touches [1].phase == TouchPhase.Began) 
			{
				// The baseline resets when a finger lands, so a new pinch starts without a jump.
				interval = Vector2.Distance (Input.touches [0].position, Input.touches [1].position);
			}
			var distance = Vector2.Distance (Input.touches [0].position, Input.touches [1].position);
			// Fingers spreading by 100 px give +0.5; moving zoom from -10 to -9.5 brings the
			// camera closer.
			inputZoom = (distance - interval) / 200;
			interval = distance;
		} else {
			inputZoom = Input.GetAxis ("Mouse ScrollWheel") * 2 + (Input.GetButton ("Jump") && KeyboardControlEnabled ?  Input.GetAxis ("Vertical") * 0.5f : 0f);
		}
		// Keeps the camera between 1 and 40 units from the controller.
		zoom = Mathf.Clamp(zoom + inputZoom, -40f, -1f);
		// カメラを動かしてターゲットを注視する
		transform.position = controller.transform.position +  Quaternion.Euler(y, x, 0f) * new Vector3(0f, 0f, zoom);
		transform.LookAt (controller.transform);
	}
	/// <summary>リセット</summary>
	public void Reset()
	{
		// カメラワークの初期化
		zoom = defaultCameraPosition.z;
		oldInputPosition = Vector3.zero;
		inputMove = Vector3.zero;
		// Position and facing are rebuilt in the next Update from the zeroed inputMove and zoom.
		transform.localEulerAngles = Vector3.zero;
	}
}
