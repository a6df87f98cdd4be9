using LocalizationEditor;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.IO;

public class SFGooEditor : MonoBehaviour {
    public Camera WorldCamera;
    public GameObject GooGamePrefab;
    public SFEditorLevelInfo EditorLevelInfo = new SFEditorLevelInfo();
    public SFEditorLobby EditorLobby;
    public SFFingerPainter FingerPainter;
    List<GameObject> _sceneObjects = new List<GameObject>();
    public SFSelectionGizmo SelectionGizmo;
    public SFOutlinePainter OutlinePainter;
    public SFOrbsPainter OrbsPainter;
    public SFAnimatorTool AnimatorTool;
    public SFGroupEditor GroupEditor;
    public SFRectGizmo RectGizmo;
    public SFPrefabSpace PrefabSpace;
    public Canvas EditorCanvas;
    public SFMaterialSelector MaterialSelector;
    public GameObject CollectiblePrefab;
    public Button PlayFromHereButton;
    public RectTransform SelectionPanel;
    public Toggle ObjectToggleButton;
    public GameObject InGameUi;
    public GameObject TopButtons;
    public RectTransform ZToolBar;
    public RectTransform CreateToolbar;
    public RectTransform ToggleToolBar;
    float _lastPressTime = -1;

    int _expandState = 1;    // 0 = Expanded, 1 = Normal, 2 = Hidden
    readonly Dictionary<SFEditorVariable, int> _deserializationReferences = new Dictionary<SFEditorVariable, int>();
    public SFEditorMusic EditorMusic;
    public SFEditorEndLevelDialog EndLevelDialog;

    [HideInInspector]
    public bool FromLobby = false;
    public PhysicsMaterial2D SlipperyMaterial;

    public static int TouchCount;
    public static Vector2 TouchPos;
    public static TouchPhase TouchPhase;
    private static UnityAction<bool> mn;
    public Text SaveButtonText;
    public SFPostSettings PostSettings;
    public RectTransform ShortcutText;
    private static bool _groupSelectionToggled = false;
    private void Awake()
    {
        SFGooGlobals.GooEditor = true;
    }

    private void OnDestroy()
    {
        SFGooGlobals.GooEditor = false;
    }


    // Use this for initialization
    void Start() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Time.timeScale = 0;

        this.FingerPainter.transform.parent.gameObject.SetActive(false);
        this.PrefabSpace.OnDragStarted = OnPrefabDragStarted;
        SetExpandState(0);
        MaterialSelector.OnMaterialSelected = OnMaterialSelected;

        this.RectGizmo.gameObject.SetActive(false);
        this.OutlinePainter.gameObject.SetActive(false);

        SFGooGlobals.SaveText = SaveButtonText;
        SaveButtonText.text = LEManager.GetLocString(LEKeys.editor_btn_save);

        SFButtonShortcut.ShortcutText = ShortcutText;
    }

    enum SFTouchState
    {
        Idle,
        PanAndZoom,
        Moving
    }

    SFTouchState _touchState;
    Vector2 _touchStart;
    Vector3 _touchStartCameraPos;
    float _touchStartMagnitude;
    bool _isPlaying = false;
    Vector3 _playFromHerePos = Vector3.zero;
    Camera _affectedCamera;

    GameObject _draggedObject;
    bool _dragValid;

    bool _pressed;
    Vector2 _pressPosition;
    float _touchStartTime;
    Vector2 _touchStartPos;
    // Update is called once per frame
    void Update() {
        if (_isPlaying) return;

        if (SFSingleton<SFInputManager>.Instance.ExecuteAction(SFControlGameAction.BackDeselect, false, SFNavigationOrientation.Horizontal) > 0)
        {
            OnLobbyButtonClicked();
            return;
        }
        this.SelectionPanel.gameObject.SetActive(SelectionGizmo.GetSelection().Count > 0);
        
        TouchCount = Input.touchCount;
        TouchPos = Vector2.zero;
        TouchPhase = UnityEngine.TouchPhase.Moved;
        if (TouchCount > 0)
        {
            TouchPhase = Input.touches[0].phase;
            TouchPos = Input.touches[0].position;
        }
        if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            if (Input.touchCount == 0)
            {
                TouchCount = 1;
                TouchPos = Input.mousePosition;
                TouchPhase = TouchPhase.Stationary;
                if (Input.GetMouseButtonDown(0)) TouchPhase = TouchPhase.Began;
                if (Input.GetMouseButtonUp(0)) TouchPhase = TouchPhase.Ended;
            }
        }
        if (TouchCount == 0)
        {
            if (Input.GetMouseButton(1) || Input.GetMouseButtonUp(1))
            {
                TouchCount = 1;
                TouchPos = Input.mousePosition;
                TouchPhase = TouchPhase.Stationary;
                if (Input.GetMouseButtonDown(1)) TouchPhase = TouchPhase.Began;
                if (Input.GetMouseButtonUp(1)) TouchPhase = TouchPhase.Ended;
            }
        }
        if (SFTouchBlocker.IsTouchBlocked())
        {
            return;
        }
        if (OutlinePainter.gameObject.activeSelf)
        {
            if (!OutlinePainter.CheckInput())
            {
                return;
            }
        }
        if (OrbsPainter.gameObject.activeSelf)
        {
            if (!OrbsPainter.CheckInput())
            {
                return;
            }
        }
        if (PrefabSpace.UpdateInput())
        {
            if (_draggedObject != null)
            {
                CheckInput();
            }
            else if (SelectionGizmo.CheckInput())
            {
                CheckInput();
            }
        }
    }
    public static Vector3 ScreenToWorld(Vector2 screenPos, Camera cam = null)
    {
        Camera camera = cam;
        if (camera == null) camera = Camera.main;

        return camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, -camera.transform.position.z));
    }

    public static bool CheckObjectPoint(GameObject gameObject, Vector2 screenPos, Camera cam = null)
    {
        if (cam == null) cam = Camera.main;
        if (gameObject == null) return false;
        Vector3 worldPos = cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, gameObject.transform.position.z - cam.transform.position.z));
        return CheckObjectPoint(gameObject, worldPos);
    }

    public static bool CheckObjectPoint(GameObject gameObject, Vector3 worldPos)
    {
        if (gameObject == null) return false;
        
        SFEditorGroup group = null;
        for (Transform t = gameObject.transform.parent; t != null; t = t.transform.parent)
        {
            SFEditorGroup tempGroup = t.GetComponent<SFEditorGroup>();
            if (tempGroup != null)
            {
                group = tempGroup;
            }
        }
        if (group != null && group.gameObject != gameObject && !_groupSelectionToggled) return false;

        if (gameObject.GetComponent<SFSpline>() != null)
        {
            PolygonCollider2D collider = gameObject.GetComponent<PolygonCollider2D>();
            bool originalEnable = collider.enabled;
            collider.enabled = true;
            bool ret = collider.OverlapPoint(worldPos);
            collider.enabled = originalEnable;
            return ret;
        }

        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        SFEditorObject obj = gameObject.GetComponent<SFEditorObject>();
        foreach (Renderer renderer in renderers)
        {
            if (renderer is SpriteRenderer && renderer.material.HasProperty("_DestBlendMode") &&
                renderer.material.GetInt("_DestBlendMode") == (int)UnityEngine.Rendering.BlendMode.One &&
                obj.IgnoreAdditive)
            {
                continue;   // additive axis and smoke should not count
            }
            if (renderer.bounds.Contains(worldPos))
            {
                return true;
            }
        }
        return false;
    }

    void CheckInput()
    {
        if (TouchCount ==1 && SelectionGizmo.ReferenceToggle != null && SelectionGizmo.ReferenceToggle.isOn)
        {
            foreach (GameObject obj in _sceneObjects)
            {
                if (CheckObjectPoint(obj, TouchPos, WorldCamera))
                {
                    if (SelectionGizmo.ReferenceVariable.IsValidReferenceMethod != null && 
                        !SelectionGizmo.ReferenceVariable.IsValidReferenceMethod(obj))
                    {
                        continue;
                    }

                    SelectionGizmo.ReferenceVariable.SetValueMethod(obj);
                    SelectionGizmo.UpdateSelectionPanel();
                    break;
                }
            }
            return;

        }
        if (TouchCount ==1 && _draggedObject != null)
        {
            _dragValid = TouchPos.x < this.PrefabSpace.Size*Screen.width;
            Camera cam = _dragValid ? WorldCamera : PrefabSpace.PrefabCamera;
            float originDepth = 0;
            if (SelectionGizmo.GetSelection().Count > 0)
            {
                foreach (Transform t in SelectionGizmo.GetSelection())
                {
                    if (t.GetComponent<SFSpline>())
                    {
                        originDepth = t.position.z - 0.05f;
                    }
                }
            }
            _draggedObject.transform.position = cam.ScreenToWorldPoint(new Vector3(TouchPos.x, TouchPos.y, originDepth - cam.transform.position.z));
          
        }

        if (TouchCount != 1)
        {
            _pressed = false;
            _lastPressTime = -1;
        }

        if (TouchCount == 0)
        {
            _touchState = SFTouchState.Idle;
            _affectedCamera = null;
            if (_draggedObject != null)
            {
                if (!_dragValid)
                {
                    Destroy(_draggedObject);
                }
                else
                {
                    SFGooGlobals.Modified = true;
                    _sceneObjects.Add(_draggedObject);
                    this.ObjectToggleButton.isOn = false;
                    SelectionGizmo.ClearSelection();
                    SelectionGizmo.AddToSelection(_draggedObject.transform);
                }
                _dragValid = false;
                _draggedObject = null;
                PrefabSpace.NotifyDragEnded();
            }
        }
        else if (TouchCount == 1 && !FingerPainter.transform.parent.gameObject.activeSelf)
        {
            Vector2 newPos = TouchPos;

            if (!_pressed && _lastPressTime<0) _lastPressTime = Time.realtimeSinceStartup;
            if (!_pressed && Time.realtimeSinceStartup - _lastPressTime > 0.1f) _pressed = true;
            if (TouchPhase == TouchPhase.Began)
            {
                _touchStartTime = Time.realtimeSinceStartup;
                PlayFromHereButton.gameObject.SetActive(false);
                _touchStartPos = newPos;
            }
            if (Time.realtimeSinceStartup - _touchStartTime > 0.4f && !PlayFromHereButton.gameObject.activeSelf && !SelectionGizmo.IsPressed())
            {
                if ((newPos - _touchStartPos).magnitude < 10f && !RectGizmo.CanEdit && SelectionGizmo.ScaleGizmo.ScaledTransform==null)
                {
                    _playFromHerePos = ScreenToWorld(newPos);
                    PlayFromHereButton.gameObject.SetActive(true);
                    PlayFromHereButton.transform.position = TouchPos + new Vector2(40, 0);
                    return;
                }
            }
#if !UNITY_FLASH
            if (TouchPhase == TouchPhase.Ended && Time.realtimeSinceStartup - _touchStartTime < 0.2f)
            {
                GameObject selection = null;
                {
                    float minDepth = 1000000;
                    float selectedDepth = 1000000;
                    float maxDepth = -1000000;

                    foreach (Transform t in SelectionGizmo.GetSelection())
                    {
                        if (CheckObjectPoint(t.gameObject, newPos, WorldCamera))
                        {
                            maxDepth = t.position.z;
                        }
                    }

                    foreach (GameObject gameObject in _sceneObjects)
                    {
                        SFEditorObject editorObject = gameObject.GetComponentInChildren<SFEditorObject>();
                        if (editorObject == null) continue;
                        if (gameObject.transform.position.z <= maxDepth) continue;
                        if (editorObject.IsFrozen()) continue;
                        if (CheckObjectPoint(gameObject, newPos, WorldCamera))
                        {
                            if (gameObject.transform.position.z < selectedDepth)
                            {
                                selection = gameObject;
                                selectedDepth = gameObject.transform.position.z;
                            }
                        }
                    }
                }
                this.ObjectToggleButton.isOn = false;
                SelectionGizmo.ClearSelection();
                if (selection != null)
                {
                    selection.GetComponent<SFEditorObject>().LastSelectionTime = Time.realtimeSinceStartup;
                    SelectionGizmo.AddToSelection(selection.transform);
                    this.ObjectToggleButton.isOn = false;
                }
            }
#endif
        }
        else if (TouchCount == 2)
        {
            if (_affectedCamera == null)
            {
                if (Input.touches[0].position.x > Screen.width * PrefabSpace.Size)
                {
                    if (PrefabSpace.ActiveCategory == null) return;
                    _affectedCamera = PrefabSpace.PrefabCamera;
                }
                else
                {
                    _affectedCamera = WorldCamera;
                }
            }
            Vector2 p1 = Input.touches[0].position;
            Vector2 p2 = Input.touches[1].position;

            Vector2 offset = p2 - p1;
            float magnitude = offset.magnitude / 20.0f;

            if (_touchState != SFTouchState.PanAndZoom)
            {
                _touchStartMagnitude = magnitude;
                _touchState = SFTouchState.PanAndZoom;
                _touchStart = Input.touches[0].position;
                _touchStartCameraPos = _affectedCamera.transform.position;
            }
            else
            {
                Vector3 p1w = ScreenToWorld(_touchStart, _affectedCamera);
                Vector3 p2w = ScreenToWorld(Input.touches[0].position, _affectedCamera);

                Vector3 drag = p2w - p1w;
                float zoom = magnitude - _touchStartMagnitude;

                float newZ = Mathf.Clamp((_touchStartCameraPos.z + zoom), -240, -10);
                _affectedCamera.transform.position = new Vector3(_touchStartCameraPos.x - drag.x, _touchStartCameraPos.y - drag.y, newZ);
            }
        }
        if (_affectedCamera == null)
        {
            if (Input.mousePosition.x > Screen.width * PrefabSpace.Size)
            {
                if (PrefabSpace.ActiveCategory == null)
                    return;
                _affectedCamera = PrefabSpace.PrefabCamera;
            }
            else
            {
                _affectedCamera = WorldCamera;
            }
        }
#if !UNITY_FLASH
        if (Input.GetMouseButton(2))
        {
            if (Input.GetMouseButtonDown(2))
            {
                _touchStart = Input.mousePosition;
            }
            Vector3 p1w = ScreenToWorld(_touchStart, _affectedCamera);
            Vector3 p2w = ScreenToWorld(Input.mousePosition, _affectedCamera);

            Vector3 drag = p2w - p1w;
            _affectedCamera.transform.position -= drag;
            _touchStart = Input.mousePosition;
        }
        if (Input.mouseScrollDelta.y != 0)
        {
            _affectedCamera.transform.position += new Vector3(0, 0, Input.mouseScrollDelta.y * 2);
        }
#endif
    }
    void ActivateFingerPainter(bool activate)
    {
        if (activate)
        {
            this._oldExpandState = this._expandState;
            SetExpandState(0);
        }
        else
        {
            SetExpandState(this._oldExpandState);
        }
        FingerPainter.transform.parent.gameObject.SetActive(activate);
        SelectionGizmo.gameObject.SetActive(!activate);
        EditorCanvas.gameObject.SetActive(!activate);
    }
    void SetExpandState(int state)
    {
        this._expandState = state;
        float s = 0.9f;
        if (this._expandState == 0)
            s = 1;
        else if (this._expandState == 1)
        {
            s = 0.8f;
        }
        else
            s = 0.5f;

        PrefabSpace.PrefabCamera.rect = new Rect(s, 0, 1.0f - s, 1.0f);
        PrefabSpace.Size = s;
        PrefabSpace.SetVisible(s != 1);
    }

    public void OnPlayFromHereButtonClicked()
    {
        SFGooStart playStart = null;
        SFGooStart[] starts = FindObjectsOfType<SFGooStart>();
        foreach (SFGooStart start in starts)
        {
            if (start.GetComponentInParent<SFPrefabCategory>() != null)
                continue;
            playStart = start;
        }
        if (playStart == null) return;
        SFGooGlobals.Modified = true;
        playStart.transform.position = _playFromHerePos;
        this.PlayFromHereButton.gameObject.SetActive(false);
    }
    public void OnPlayButtonClicked()
    {
        SFScreenFader.GetInstance().FadeOut(0.4f, delegate()
        {
            PlayGame();
        });

    }
    public void OnStopButtonClicked()
    {
        StopGame();
    }

    void SetPrefabSpaceEnabled(bool enabled)
    {
        this.PrefabSpace.gameObject.SetActive(enabled);
    }
    
    public void PlayGame(bool fromLobby = false, bool usePlayFromHerePos = false)
    {
        if (_isPlaying)
            return;
        SelectionGizmo.ClearSelection();

        // snap moving platform to current position
        SFMover[] movers = FindObjectsOfType<SFMover>();
        foreach (SFMover mover in movers)
        {
            mover.SnapInitialWorldMatrix();
        }
        SaveScene("play.goo");
        GameObject gooGame = Instantiate(GooGamePrefab);
        Time.timeScale = 1;
        SFScreenFader.GetInstance().FadeIn(.8f);
        EditorMusic.Play(EditorLevelInfo.Music);
        FromLobby = fromLobby;
        _isPlaying = true;
        EditorCanvas.gameObject.SetActive(false);
        SetPrefabSpaceEnabled(false);
        SFGooStart start = FindObjectOfType<SFGooStart>();
        SelectionGizmo.gameObject.SetActive(false);
        _oldExpandState = _expandState;
        SetExpandState(0);
        SelectionPanel.gameObject.SetActive(false);
        WorldCamera.gameObject.SetActive(false);
        if (start != null && SFCheckPoint.GetLastCheckPointLevelId()!=Application.loadedLevel)
        {
            SFTimerManager.GetInstance().AddTimer(0.01f, delegate()
            {
                SFGooStart s = FindObjectOfType<SFGooStart>();
                SFGoo goo = FindObjectOfType<SFGoo>();
                Vector3 gooDelta = goo.GetAveragePos() - goo.transform.position;

                Vector3 desiredPos = usePlayFromHerePos ? _playFromHerePos : s.transform.position;
                goo.transform.position = desiredPos - gooDelta;
                PrefabSpace.UpdateSortingOrder(goo.gameObject);
                SFCamera cam = gooGame.GetComponentInChildren<SFCamera>();
                cam.ResetPosition();
            });
            
        }
        if (PostSettings != null)
        {
            PostSettings.ApplySettings();
        }
        SFEditorObject[] editorObjects = FindObjectsOfType<SFEditorObject>();
        foreach (SFEditorObject editorObject in editorObjects)
        {
            if (editorObject.HideInGame)
            {
                Renderer[] renderers = editorObject.GetComponentsInChildren<Renderer>();
                foreach (Renderer renderer in renderers)
                {
                    if (renderer is MeshRenderer && renderer.gameObject.GetComponent<TextMesh>()==null) continue;
                    if (renderer.gameObject.GetComponent<ParticleSystem>() != null) continue;
                    renderer.enabled = false;
                }

            }
        }
        InGameUi.SetActive(!FromLobby);
    }

    public void StopGame(bool clearCheckpoints = true)
    {
        if (!_isPlaying) return;

        SFLevelTitle title = FindObjectOfType<SFLevelTitle>();
        if (title != null)
        {
            Destroy(title.gameObject);
        }

        EditorMusic.Stop();

        InGameUi.SetActive(false);
        EditorCanvas.gameObject.SetActive(true);
        SFGoo goo = FindObjectOfType<SFGoo>();
        Destroy(goo.transform.parent.gameObject);
        _isPlaying = false;
        Time.timeScale = 0;
        SelectionGizmo.gameObject.SetActive(true);
        SetExpandState(_oldExpandState);
        SetPrefabSpaceEnabled(true);
        LoadScene("play.goo", true);
        if (FromLobby)
        {
            EditorLobby.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
        _playFromHerePos = Vector3.zero;
        WorldCamera.gameObject.SetActive(true);

        if (_thumbnailData != null)
        {
            EditorLevelInfo.ThumbnailData = _thumbnailData;
            _thumbnailData = null;
        }

        if (clearCheckpoints)
        {
            SFCheckPoint.ClearCheckPoints();
            SFGooGlobals.DeathCount = 0;
        }
    }
    #region Thumbnail
    public void OnThumbnailButtonClicked()
    {
        TakeScreenshot();
        SFGooGlobals.Modified = true;
    }

    byte[] _thumbnailData;

    public void TakeScreenshot()
    {
        int width = EditorLevelInfo.ThumbnailWidth;
        int height = EditorLevelInfo.ThumbnailHeight;
        RenderTexture rTex = new RenderTexture(width, height, 24);
        Camera.main.targetTexture = rTex;
        Camera.main.Render();
        Texture2D screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
        RenderTexture.active = rTex;
        screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        RenderTexture.active = null;
        Camera.main.targetTexture = null;
        Destroy(rTex);

        _thumbnailData = screenshot.EncodeToJPG();
        Destroy(screenshot);
    }

    #endregion
    #region create / edit shape
    void OnPrefabDragStarted(GameObject obj)
    {
        _draggedObject = obj;
        {
            SFTimerManager.GetInstance().AddTimer(0.4f, delegate()
                                              {
                                                  SFTimerManager.GetInstance().AddAnimator(.5f, 1, 0.3f, delegate(float val)
                                                  {
                                                      this.PrefabSpace.PrefabCamera.rect = new Rect(val, 0, 1.0f - val, 1.0f);
                                                      this.PrefabSpace.Size = val;
                                                      if (val == 1)
                                                      {
                                                          this.ObjectToggleButton.isOn = false;
                                                      }
                                                  });
                                              });
        }
    }
    public void OnCreateShape()
    {
        if (OnEditShape() == false)
        {
            ActivateFingerPainter(true);
            FingerPainter.transform.position = new Vector3(Camera.main.transform.position.x,
                Camera.main.transform.position.y, 0);
        }
    }

    // check and edit a shape, return true if we are editing one
    SFSpline _editedShape;
    public bool OnEditShape()
    {
        SFSpline spline = null;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            spline = t.GetComponent<SFSpline>();
        }
        if (spline == null)
        {
            return false;
        }

        _editedShape = spline;
        _editedShape.gameObject.SetActive(false);
        Vector3 pos = spline.GetComponent<MeshRenderer>().bounds.center;
        FingerPainter.transform.position = new Vector3(pos.x, pos.y, 0);
        ActivateFingerPainter(true);
        SFTimerManager.GetInstance().AddTimer(0.05f, delegate()
                                          {
                                              FingerPainter.Rasterize(spline);
                                          });
        return true;
    }
    public void OnAcceptShape()
    {
        SFGooGlobals.Modified = true;

        List<SFSplineRenderPoint> renderPoints = FingerPainter.Polygonize();
        GameObject newObject = null;
        if (_editedShape == null)
        {
            newObject = FingerPainter.CreateSplineObject(renderPoints);
            SFSpline spline = newObject.GetComponent<SFSpline>();
            spline.CollectiblePrefab = CollectiblePrefab;
            _sceneObjects.Add(newObject);
            SelectionGizmo.ClearSelection();
            SelectionGizmo.AddToSelection(newObject.transform);
            SFTimerManager.GetInstance().AddTimer(0.01f, delegate()
                                              {
                                                  SelectionGizmo.UpdateSelectionPanel();
                                              });
        }
        else
        {
            newObject = _editedShape.gameObject;
            _editedShape.gameObject.SetActive(true);

            // do't know why i'm doing gymnastics for keeping the group 
            // transform lined up, since i build the mesh with an adjusted matrix
            // but there you go.. it works
            List<SFSplineRenderPoint> oldPoints = _editedShape.RenderPoints;
            SFSplinePoint[] oldControlPoints = _editedShape.Points;
            Matrix4x4 oldTransform = _editedShape.transform.localToWorldMatrix;
            SFEditorGroup group = newObject.GetComponent<SFEditorGroup>();
            List<Matrix4x4> memberTransforms = new List<Matrix4x4>();
            if (group != null)
            {
                foreach (Transform t in group.Members)
                {
                    memberTransforms.Add(t.transform.localToWorldMatrix);
                }
            }
            _editedShape.BuildMesh(renderPoints);
            _editedShape.transform.position = new Vector3(FingerPainter.transform.position.x, FingerPainter.transform.position.y, _editedShape.transform.position.z);
            _editedShape.transform.rotation = Quaternion.identity;
            Matrix4x4 newTransform = _editedShape.transform.localToWorldMatrix;
            FingerPainter.TransferStyle2(oldPoints, oldControlPoints, oldTransform, _editedShape.RenderPoints, _editedShape.Points, newTransform);

            _editedShape.BuildMesh(renderPoints);
            if (group != null)
            {
                int idx = 0;
                foreach (Transform t in group.Members)
                {
                    Matrix4x4 oldTrans = memberTransforms[idx];
                    idx++;
                    t.transform.position = oldTrans.GetColumn(3);
                    t.transform.rotation = Quaternion.LookRotation(oldTrans.GetColumn(2), oldTrans.GetColumn(1));
                }
            }
            SelectionGizmo.UpdateGizmo();
            _editedShape = null;
        }
        FingerPainter.ClearShape();
        ActivateFingerPainter(false);

        PrefabSpace.UpdateSortingOrder(newObject);


    }

    public void OnDiscardShape()
    {
        FingerPainter.ClearShape();
        if (_editedShape != null)
        {
            _editedShape.gameObject.SetActive(true);
            _editedShape = null;
        }
        ActivateFingerPainter(false);
    }
    #endregion
    #region camera controls
    public void OnExpandButton()
    {
        int nextState = _expandState + 1;
        if (nextState > 2) nextState = 0;
        SetExpandState(nextState);
    }
    #endregion
    #region object depth selection

    public void OnMoveDepth(float amount)
    {
        if (SelectionGizmo.IsPressed()) return;
#if !UNITY_FLASH
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            t.position = t.position + new Vector3(0, 0, -amount * 0.05f);
            SFGooGlobals.Modified = true;
            PrefabSpace.UpdateSortingOrder(t.gameObject);
        }
        SelectionGizmo.UpdateGizmo();
        SelectionGizmo.UpdateDepthText();
#endif
    }

    public void OnSnapToWallClicked()
    {
        Bounds bounds = SelectionGizmo.GetBounds();
        SFSpline[] splines = FindObjectsOfType<SFSpline>();
        float closestDepth = float.MaxValue;
        Transform selectedTransform = null;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            selectedTransform = t;
        }
        foreach (SFSpline spline in splines)
        {
            if (spline.gameObject == selectedTransform.gameObject)
                continue;
            if (CheckObjectPoint(spline.gameObject, bounds.center))
            {
                if (spline.transform.position.z < closestDepth)
                {
                    closestDepth = spline.transform.position.z;
                }
            }

        }
        if (closestDepth < float.MaxValue)
        {
            foreach (Transform t in SelectionGizmo.GetSelection())
            {
                SFGooGlobals.Modified = true;
                t.position = new Vector3(t.position.x, t.position.y, closestDepth - 0.05f);
                PrefabSpace.UpdateSortingOrder(t.gameObject);
            }
            SelectionGizmo.UpdateGizmo();
            SelectionGizmo.UpdateDepthText();
        }
    }

    public void OnDepthClicked()
    {
        float depth = 0;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            depth = -t.position.z;
        }
        SelectionGizmo.NumberDialog.OnValueChangedAction = delegate(float newDepth)
        {
            foreach (Transform t in SelectionGizmo.GetSelection())
            {
                t.position = new Vector3(t.position.x, t.position.y, -newDepth);
                SFGooGlobals.Modified = true;
                PrefabSpace.UpdateSortingOrder(t.gameObject);
            }
            SelectionGizmo.UpdateGizmo();
            SelectionGizmo.UpdateDepthText();
        };
        SelectionGizmo.NumberDialog.Show(depth);
    }
    #endregion

    public void OnDeleteSelection()
    {
        Transform itemToDelete = null;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            itemToDelete = t;
        }
        SelectionGizmo.ClearSelection();
        DeleteObject(itemToDelete.gameObject);
    }

    public void ResetSelectedTransform()
    {
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            // bleh, need to reset the scale without changing the non scale component of the matrix
            Transform p = t.parent;
            t.SetParent(null);
            t.rotation = new Quaternion();
            t.localScale = new Vector3(1, 1, 1);
            t.SetParent(p, true);
        }
    }

    void DeleteObject(GameObject go)
    {
        // delete group members
        SFEditorGroup group = go.GetComponent<SFEditorGroup>();
        if (group != null)
        {
            foreach (Transform t in group.Members)
            {
                DeleteObject(t.gameObject);
            }
        }
        SFGooGlobals.Modified = true;
        _sceneObjects.Remove(go);
        Destroy(go);
    }
    #region Material selection

    public void OnMaterialSelected(int index)
    {
        foreach (Transform transform in SelectionGizmo.GetSelection())
        {
            SFSpline spline = transform.GetComponent<SFSpline>();
            if (spline == null) continue;
            spline.FillMaterial = MaterialSelector.Materials[index];
            spline.BuildMesh(spline.RenderPoints);
            SFEditorObject editorObject = spline.GetComponent<SFEditorObject>();
            if (editorObject != null)
            {
                editorObject.OriginalColor = spline.FillMaterial.GetColor("_Color");
            }
            MeshRenderer renderer = spline.GetComponent<MeshRenderer>();
            if (renderer != null)
            {
                renderer.material.SetColor("_Color", new Color(1, 0, 1, 1));
            }
        }
        SelectionGizmo.UpdateSelectedMaterial();
    }
    #endregion

    public void OnLobbyButtonClicked()
    {
        // exit without messagebox
        if (!SFGooGlobals.Modified)
        {
            ExitToLobby();
            return;
        }

        SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
        messageBox.ShowMessage(LEManager.GetLocString(LEKeys.editor_txt_confirm_save) + " " + EditorLevelInfo.Name + "?", null, false, delegate(int answer)
                                                                                                        {
                                                                                                            if (answer == 2)
                                                                                                            {
                                                                                                                // cancel
                                                                                                                return;
                                                                                                            }
                                                                                                            if (answer == 0)
                                                                                                            {
                                                                                                                // save and exit
                                                                                                                OnSave(delegate()
                                                                                                                {
                                                                                                                    ExitToLobby();
                                                                                                                });
                                                                                                            }
                                                                                                            else
                                                                                                            {
                                                                                                                ExitToLobby();
                                                                                                            }
                                                                                                        });

    }
    void ExitToLobby()
    {
        EditorLobby.UpdateLocalLevelList(false);
        SFScreenFader.GetInstance().FadeOut(0.4f,
            delegate()
            {
                this.gameObject.SetActive(false);
                this.EditorLobby.gameObject.SetActive(true);
                EditorLobby.SetSelectedLevelById(EditorLevelInfo.Id);
                SFScreenFader.GetInstance().FadeIn(.5f);
            });
    }
    public void OnObjectToggleButton(bool val)
    {
        if (val)
        {
            SelectionGizmo.ClearSelection();
        }
        SetExpandState(val ? 2 : 0);
        ToggleToolBar.gameObject.SetActive(!val);
    }
    public void OnCloneSelection()
    {
        GameObject selection = null;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            selection = t.GetComponent<SFEditorObject>().gameObject;
        }
        if (selection == null) return;
        CloneObject(selection);
    }

    GameObject CloneObject(GameObject obj)
    {
        MemoryStream writeStream = new MemoryStream(1000);
        BinaryWriter writer = new BinaryWriter(writeStream);
        SerializeObject(writer, obj);
        writer.Close();
        MemoryStream readStream = new MemoryStream(writeStream.GetBuffer());
        BinaryReader reader = new BinaryReader(readStream);
        GameObject ret = DeserializeObject(reader, 100000);
        SFEditorGroup group = obj.GetComponent<SFEditorGroup>();
        if (group != null)
        {
            SFEditorGroup groupClone = ret.GetComponent<SFEditorGroup>();
            foreach (Transform t in group.Members)
            {
                groupClone.AddMember(CloneObject(t.gameObject).transform);
            }
        }
        _sceneObjects.Add(ret);
        PrefabSpace.UpdateSortingOrder(ret);
        SFGooGlobals.Modified = true;
        return ret;
    }
    public void OnEditOutlines()
    {
        this.ObjectToggleButton.isOn = false;
        SFSpline spline = null;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            spline = t.GetComponent<SFSpline>();
        }
        SelectionGizmo.ClearSelection();
        OutlinePainter.Splines.Clear();
        if (spline != null)
        {
            OutlinePainter.Splines.Add(spline);
        }
        else
        {
            OutlinePainter.Splines.AddRange(FindObjectsOfType<SFSpline>());
        }
        OutlinePainter.gameObject.SetActive(true);
        EditorCanvas.gameObject.SetActive(false);
    }
    public void OnExitOutlines()
    {
        OutlinePainter.gameObject.SetActive(false);
        EditorCanvas.gameObject.SetActive(true);
    }
    public void OnOrbsButtonClicked()
    {
        this.ObjectToggleButton.isOn = false;
        OrbsPainter.gameObject.SetActive(true);
        EditorCanvas.gameObject.SetActive(false);
    }
    public void OnExitOrbsButtonClicked()
    {
        EditorCanvas.gameObject.SetActive(true);
        OrbsPainter.gameObject.SetActive(false);
    }


    public void OnExitAnimatorToolButtonClicked()
    {
        AnimatorTool.Exit();
        TopButtons.gameObject.SetActive(true);
        CreateToolbar.gameObject.SetActive(true);
    }


    public void OnEditGroupButtonClicked(SFEditorGroup group)
    {
        GroupEditor.SetGroup(group);
        GroupEditor.gameObject.SetActive(true);
        EditorCanvas.gameObject.SetActive(false);
    }

    public void NotifyLevelFinished()
    {
        SFGoo goo = FindObjectOfType<SFGoo>();
        if (!goo.IsDead())
        {
            EndLevelDialog.Show(EditorLevelInfo);
        }
    }

    public void OnEndLevelRetryButtonClicked()
    {
        SFScreenFader.GetInstance().FadeOut(0.4f,
            delegate()
            {
                EndLevelDialog.Hide();
                StopGame();
                if (FromLobby)
                {
                    this.EditorLobby.gameObject.SetActive(false);
                    this.gameObject.SetActive(true);
                }
                PlayGame(FromLobby);
                
            });
    }

    public void OnEndLevelExitButtonClicked()
    {
        SFScreenFader.GetInstance().FadeOut(0.4f,
            delegate()
            {
                EndLevelDialog.Hide();
                StopGame();
                SFScreenFader.GetInstance().FadeIn(.5f);

            });
    }

    public void OnGroupSelectionToggled(bool val)
    {
        _groupSelectionToggled = val;

     }
    private int _oldExpandState;
    public void OnEditPropertiesButtonClicked()
    {
        EditorLobby.PropertiesDialog.SetLevelInfo(EditorLevelInfo);
        EditorLobby.PropertiesDialog.gameObject.SetActive(true);
        EditorLobby.PropertiesDialog.OnFinished = 
            delegate(bool res)
            {
                if (!res)
                {
                    return;
                }
                SFGooGlobals.Modified = true;
            };
    }

    public void OnSaveButtonClicked()
    {
        OnSave(null);
    }



    public void OnLoad()
    {
        LoadScene(EditorLevelInfo.GetFileName());
        SFGooGlobals.Modified = false;
    }


    public void OnSave(UnityAction OnFinishedAction = null)
    {
        if (EditorLevelInfo.Uninitialized)
        {

            this.EditorLobby.PropertiesDialog.gameObject.SetActive(true);
            this.EditorLobby.PropertiesDialog.SetLevelInfo(this.EditorLevelInfo);
            this.EditorLobby.PropertiesDialog.OnFinished = delegate(bool res)
            {
                if (!res) return;

                SaveScene(EditorLevelInfo.GetFileName());
                SFGooGlobals.Modified = false;
                if (OnFinishedAction != null)
                    OnFinishedAction();
            };
        }
        else
        {
            SaveScene(EditorLevelInfo.GetFileName());
            SFGooGlobals.Modified = false;
            if (OnFinishedAction != null)
                OnFinishedAction();
        }
    }


    public void OnNew()
    {
        SFGooGlobals.Modified = true;
        SelectionGizmo.ClearSelection();
        foreach (GameObject gameObject in _sceneObjects)
        {
            Destroy(gameObject);
        }

        OrbsPainter.Clear();
        _sceneObjects.Clear();
        SFFogSettings.ClearDynamicMaterials();

        Vector3 p = WorldCamera.transform.position;
        SFGooStart newStart = Instantiate(this.PrefabSpace.GooStart,
                                                          new Vector3(p.x, p.y, 0), Quaternion.identity);
        newStart.gameObject.name = (this.PrefabSpace.GooStart).name;
        _sceneObjects.Add(newStart.gameObject);
    }
    void SaveScene(string fileName)
    {
        string f = Application.persistentDataPath + "/" + fileName;

        Stream saveFile = File.Open(f, FileMode.Create);
        BinaryWriter writer = new BinaryWriter(saveFile);
        EditorLevelInfo.Serialize(writer, -1);

        SerializeScene(writer);
        saveFile.Close();
    }
    
    List<GameObject> _reusedObjects;
    public void LoadScene(string fileName, bool reuseObjects= false)
    {
        Stream loadFile = File.Open(Application.persistentDataPath + "/" + fileName, FileMode.Open);
        if (loadFile == null) return;

        SelectionGizmo.ClearSelection();
        if (!reuseObjects)
        {
            foreach (GameObject gameObject in _sceneObjects)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            _reusedObjects = new List<GameObject>();
            _reusedObjects.AddRange(_sceneObjects);
        }
        _sceneObjects.Clear();
        OrbsPainter.Clear();
        SFFogSettings.ClearDynamicMaterials();

        BinaryReader reader = new BinaryReader(loadFile);

        int version = EditorLevelInfo.Deserialize(reader);
        var length = loadFile.Length - loadFile.Position;
        var data = new byte[length];
        loadFile.Read(data, 0, (int)length);
        loadFile.Close();
        reader = new BinaryReader(new MemoryStream(data));

        DeserializeScene(reader, version, reuseObjects);

        SFGooGlobals.CurrentLevelName = EditorLevelInfo.Name;
    }


    void SerializeScene(BinaryWriter writer)
    {
        writer.Write(_sceneObjects.Count);
        foreach (GameObject gameObject in _sceneObjects)
        {
            SerializeObject(writer, gameObject);
        }
        Dictionary<int, SFCollectible> orbs = OrbsPainter.Orbs;
        writer.Write(orbs.Count);
        foreach (SFCollectible orb in orbs.Values)
        {
            writer.Write(orb.transform.position.x);
            writer.Write(orb.transform.position.y);
        }

        List<SFCollectible> freeOrbs = OrbsPainter.FreeOrbs;
        writer.Write(freeOrbs.Count);
        foreach (SFCollectible orb in freeOrbs)
        {
            writer.Write(orb.transform.position.x);
            writer.Write(orb.transform.position.y);
        }
    }

    void SerializeObject(BinaryWriter writer, GameObject obj)
    {
        writer.Write(obj.name);

        writer.Write(obj.transform.position.x);
        writer.Write(obj.transform.position.y);
        writer.Write(obj.transform.position.z);

        writer.Write(obj.transform.rotation.x);
        writer.Write(obj.transform.rotation.y);
        writer.Write(obj.transform.rotation.z);
        writer.Write(obj.transform.rotation.w);

        Transform parent = obj.transform.parent;
        obj.transform.SetParent(null);
        writer.Write(obj.transform.localScale.x);
        writer.Write(obj.transform.localScale.y);
        writer.Write(obj.transform.localScale.z);
        obj.transform.SetParent(parent);

        SFSpline spline = obj.GetComponent<SFSpline>();
        int isSpline = spline == null ? 0 : 1;
        writer.Write(isSpline);
        if (spline != null)
        {
            writer.Write(spline.FillUScale);
            writer.Write(spline.FillVScale);
            int materialIndex = System.Array.IndexOf(MaterialSelector.Materials, spline.FillMaterial);
            if (materialIndex == -1) materialIndex = 0;
            writer.Write(materialIndex);
            writer.Write(spline.RenderPoints.Count);
            foreach (SFSplineRenderPoint point in spline.RenderPoints)
            {
                writer.Write(point.Pos.x);
                writer.Write(point.Pos.y);
                writer.Write(point.Pos.z);

                writer.Write(point.Normal.x);
                writer.Write(point.Normal.y);
                writer.Write(point.Normal.z);

                bool[] styles = spline.Points[point.Segment].Styles;
                writer.Write(styles.Length);
                foreach (bool style in styles)
                {
                    writer.Write(style);
                }
            }
        }
        SFEditorObject eo = obj.GetComponent<SFEditorObject>();
        if (eo != null)
        {
            writer.Write(eo.Components.Count);
            foreach (string component in eo.Components)
            {
                writer.Write(component);
            }
            writer.Write(eo.EditorVariables.Count);
            foreach (SFEditorVariable variable in eo.EditorVariables)
            {
                writer.Write(variable.InternalName);
                writer.Write((int)variable.Type);
                object val = variable.GetValueMethod();
                if (variable.Type == SFEditorVariableType.Bool)
                {
                    writer.Write((bool)val);
                }
                else if (variable.Type == SFEditorVariableType.Float)
                {
                    writer.Write((float)val);
                }
                else if (variable.Type == SFEditorVariableType.Color)
                {
                    Color c = (Color)val;
                    writer.Write(c.r);
                    writer.Write(c.g);
                    writer.Write(c.b);
                    writer.Write(c.a);
                }
                else if (variable.Type == SFEditorVariableType.Reference)
                {
                    if (val == null)
                    {
                        writer.Write(-1);
                    }
                    else
                    {
                        int index = _sceneObjects.IndexOf((GameObject)val);
                        writer.Write(index);
                    }

                }
                else if (variable.Type == SFEditorVariableType.Rectangle)
                {
                    Rect r = (Rect)val;
                    writer.Write(r.min.x);
                    writer.Write(r.min.y);
                    writer.Write(r.width);
                    writer.Write(r.height);
                }
                else if (variable.Type == SFEditorVariableType.String)
                {
                    writer.Write((string)val);
                }

            }
            SFMover mover = eo.GetComponent<SFMover>();
            int numMovePoints = mover == null ? 0 : mover.Points.Length;
            writer.Write(numMovePoints);
            if (numMovePoints > 0)
            {
                foreach (SFMoverPoint point in mover.Points)
                {
                    writer.Write(point.Pos.x);
                    writer.Write(point.Pos.y);
                    writer.Write(point.Pos.z);
                    writer.Write(point.WaitTime);
                }
                writer.Write(mover.MovesForward);
                writer.Write(mover.AutoPlay);
                writer.Write(mover.Velocity);
                writer.Write(mover.Looping);

            }

            SFEditorGroup group = eo.GetComponent<SFEditorGroup>();
            if (group != null)
            {
                HashSet<Transform> members = group.Members;
                int numMembers = members.Count;
                writer.Write(numMembers);
                foreach (Transform t in group.Members)
                {
                    int memberIndex = _sceneObjects.IndexOf(t.gameObject);
                    if (memberIndex == -1)
                    {
                        SFDebug.LogError("************ group member index not found");
                    }
                    writer.Write(memberIndex);

                }
            }
        }
    }
    void DeserializeScene(BinaryReader reader, int version, bool reuseObjects)
    {
        _deserializationReferences.Clear();
        int numObjects = reader.ReadInt32();
        SFDebug.Log("reading numObjects=" + numObjects);
        for (int i = 0; i < numObjects; i++)
        {
            SFDebug.Log("reading object "+i+"/"+numObjects);
            GameObject obj = DeserializeObject(reader, version, reuseObjects ? i : -1);
            Debug.Log("objname=" + obj.name);
            _sceneObjects.Add(obj);
            if (obj != null)
            {
                PrefabSpace.UpdateSortingOrder(obj);
            }
        }
        foreach (KeyValuePair<SFEditorVariable, int> pair in _deserializationReferences)
        {
            if (pair.Value == -1)
            {
                continue;
            }
            GameObject refObj = _sceneObjects[pair.Value];
            pair.Key.SetValueMethod(refObj);
        }

        // dunno exactly when is it safe to add member references
        SFTimerManager.GetInstance().AddTimer(0.1f, delegate()
        {
            for (int i = 0; i < numObjects; i++)
            {
                GameObject obj = _sceneObjects[i];
                SFEditorGroup group = obj.GetComponent<SFEditorGroup>();
                if (group == null)
                    continue;

                foreach (int memberRef in group.TempRefs)
                {
                    if (memberRef == -1)
                        continue;
                    group.AddMember(_sceneObjects[memberRef].transform);
                }
            }
        });

        // deserialize orbs
        if (version >= 3)
        {
            int numOrbs = reader.ReadInt32();
            for (int i = 0; i < numOrbs; i++)
            {
                float posx = reader.ReadSingle();
                float posy = reader.ReadSingle();
                OrbsPainter.AddOrb(posx, posy, true);
            }
        }
        if (version >= 6)
        {
            int numOrbs = reader.ReadInt32();
            for (int i = 0; i < numOrbs; i++)
            {
                float posx = reader.ReadSingle();
                float posy = reader.ReadSingle();
                OrbsPainter.AddFreeOrb(posx, posy);
            }
        }
    }
    GameObject DeserializeObject(BinaryReader reader, int version, int reuseIndex = -1)
    {
        string name = reader.ReadString();
        GameObject prefab = PrefabSpace.GetPrefabByName(name);
        Vector3 pos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        Quaternion rot = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

        Vector3 scale = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        int isSpline = reader.ReadInt32();
        GameObject gameObj = null;
        if (reuseIndex != -1)
        {
            gameObj = _reusedObjects[reuseIndex];
            if (gameObj == null)
            {
                reuseIndex = -1;
            }
                // for some reason, destroyed gameobjects are equal to null when tested by ==
                // so replace with a new object
            else if (gameObj.GetComponent<SFEnemy>() != null ||
                gameObj.GetComponentInChildren<SFWater>() != null ||
                gameObj.GetComponent<SFLevelEnd>() != null ||
                gameObj.GetComponent<SFCheckPoint>() != null ||
                gameObj.GetComponent<SFButtonTrigger>() != null ||
                gameObj.GetComponent<Animator>() != null ||
                gameObj.GetComponent<SFEditorGroup>() != null ||
                gameObj.GetComponent<SFMover>() != null ||
                gameObj.GetComponent<SFLever>() != null)
            {
                reuseIndex = -1;
            }
            else
            {
                // first we need to remove us from the group (we will get added back with update later)
                gameObj.transform.SetParent(null);
            }
            if (reuseIndex == -1 && gameObj != null)
            {
                Destroy(gameObj);
            }
        }
        if (reuseIndex == -1)
        {
            if (prefab != null)
            {
                gameObj = Instantiate(prefab);
            }
            else
            {
                gameObj = new GameObject();
                if (isSpline == 0)
                    SFDebug.LogError("failed to find prefab object " + name);
            }
        }
        gameObj.name = name;
        gameObj.transform.position = pos;
        gameObj.transform.rotation = rot;
        gameObj.transform.localScale = scale;


        if (isSpline == 1)
        {
            SFSpline spline = gameObj.GetComponent<SFSpline>();
            if (spline == null)
            {
                spline = gameObj.AddComponent<SFSpline>();
                spline.Styles = FindObjectOfType<SFSplineStyles>();
                spline.CollectiblePrefab = CollectiblePrefab;
            }

            spline.FillUScale = reader.ReadSingle();
            spline.FillVScale = reader.ReadSingle();
            spline.FillMaterial = MaterialSelector.Materials[reader.ReadInt32()];
            List<SFSplineRenderPoint> renderPoints = new List<SFSplineRenderPoint>();

            int numPoints = reader.ReadInt32();
            spline.Points = new SFSplinePoint[numPoints];
            for (int j = 0; j < numPoints; j++)
            {
                SFSplinePoint point = new SFSplinePoint(Vector3.zero, Vector3.zero, Vector3.zero, false);
                spline.Points[j] = point;
                SFSplineRenderPoint renderPoint = new SFSplineRenderPoint();
                renderPoint.Segment = j;
                renderPoint.Pos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                renderPoint.Normal = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                renderPoints.Add(renderPoint);
                int stylesLength = reader.ReadInt32();
                point.Styles = new bool[stylesLength];
                for (int k = 0; k < stylesLength; k++)
                {
                    point.Styles[k] = reader.ReadBoolean();
                }
            }
            if (reuseIndex == -1)
            {
                spline.BuildMesh(renderPoints);
            }
        }
        SFEditorObject eobj = gameObj.GetComponentInChildren<SFEditorObject>();
        if (eobj == null)
        {
            eobj = gameObj.AddComponent<SFEditorObject>();
        }

        if (version >= 7)
        {
            int numComponents = reader.ReadInt32();
            for (int i = 0; i < numComponents; i++)
            {
                string componentName = reader.ReadString();
                if (reuseIndex == -1)
                {
                    eobj.AddComponent(componentName);
                }
            }
        }
        if (reuseIndex == -1)
        {
            eobj.InitializeVariables();
        }

        if (version < 8)
        {
            // load old shadow values (not used any more)
            reader.ReadBoolean();
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
        }
        int numValues = reader.ReadInt32();
        for (int i = 0; i < numValues; i++)
        {
            string variableName = reader.ReadString();
            SFEditorVariableType type = (SFEditorVariableType)reader.ReadInt32();
            object val = null;
            if (type == SFEditorVariableType.Bool)
            {
                val = reader.ReadBoolean();
            }
            else if (type == SFEditorVariableType.String)
            {
                val = reader.ReadString();
            }
            else if (type == SFEditorVariableType.Float)
            {
                val = reader.ReadSingle();
            }
            else if (type == SFEditorVariableType.Color)
            {
                val = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            }
            else if (type == SFEditorVariableType.Reference)
            {
                val = reader.ReadInt32();
            }
            else if (type == SFEditorVariableType.Rectangle)
            {
                val = new Rect(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            }

            foreach (SFEditorVariable variable in eobj.EditorVariables)
            {
                if (variable.InternalName == variableName)
                {
                    if (type == SFEditorVariableType.Reference)
                    {
                        _deserializationReferences[variable] = (int)val;
                    }
                    else
                    {
                        if (reuseIndex == -1)
                        {
                            variable.SetValueMethod(val);
                        }
                    }
                    break;
                }
            }
        }

        if (version >= 5)
        {
            // read mover
            int numMovePoints = reader.ReadInt32();

            if (numMovePoints > 0)
            {
                SFMover mover = gameObj.GetComponent<SFMover>();
                if (mover != null)
                {
                    mover.Points = new SFMoverPoint[numMovePoints];
                }
                for (int i = 0; i < numMovePoints; i++)
                {
                    SFMoverPoint newMovePoint = new SFMoverPoint
                    {
                        Pos =
                            new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle())
                        ,
                        WaitTime =
                            reader.ReadSingle()
                    };
                    if (mover != null)
                    {
                        mover.Points[i] = newMovePoint;
                    }
                }

                bool movesForward = reader.ReadBoolean();
                bool autoPlay = reader.ReadBoolean();
                float velocity = reader.ReadSingle();
                bool loop = reader.ReadBoolean();
                if (mover != null)
                {
                    mover.MovesForward = movesForward;
                    mover.AutoPlay = autoPlay;
                    mover.Velocity = velocity;
                    mover.Looping = loop;
                }
            }

            // read group
            SFEditorGroup group = gameObj.GetComponent<SFEditorGroup>();

            if (group != null)
            {
                // lots of reference management crap here.. 
                // we need to keep references to the group listed in the 
                // members because the target objects get destroyed when changing level
                group.TempRefs = new List<int>();
                int numMembers = reader.ReadInt32();
                for (int i = 0; i < numMembers; i ++)
                {
                    group.TempRefs.Add(reader.ReadInt32());
                }
            }
        }
        if (reuseIndex != -1)
        {
            if (eobj.HideInGame)
            {
                Renderer[] renderers = eobj.GetComponentsInChildren<Renderer>();
                foreach (Renderer renderer in renderers)
                {
                    if (renderer is MeshRenderer && renderer.gameObject.GetComponent<TextMesh>() == null) continue;
                    if (renderer.gameObject.GetComponent<ParticleSystem>() != null) continue;
                    renderer.enabled = true;
                }

            }
            
        }
        return gameObj;
    }
}
