/*
 * Drives a map view by moving and rotating the camera's parent from EasyTouch one-finger swipes,
 * keeping it inside cameraBoundaries. OnSwipe turns finger movement into a world delta, _deltaPos.
 * Each LateUpdate adds that delta to the target _desiredPos, decays it after release to give
 * inertia, eases the parent toward the target and clamps both. CheckBoundaries records whether the
 * left or right x edge was hit. LateUpdate uses that to turn a push past the edge into a small
 * yaw, and otherwise eases back to identity rotation. Listeners follow enable, disable and
 * application pause.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour
{
    /// <summary>
    /// Overwritten every LateUpdate with fieldOfView / fieldOfViewLowerLimit, so the serialized
    /// value only matters before the first frame.
    /// </summary>
    [SerializeField] private float zoomScaler = 0.1f;
    [SerializeField] private float rotationScaler = 5f;
    [SerializeField] private float fieldOfViewLowerLimit = 25f;
    [SerializeField] private float fieldOfViewHigherLimit = 70f;

    public bool controlsEnabled;

    [SerializeField] private PanningParams panningParams;
    [SerializeField] private bool lockX;
    [SerializeField] private bool lockZ;

    // Added to enable camera look at to position parent camera
    [SerializeField] private float m_LookAtParentZOffset = 15f;

    [SerializeField] private CameraBoundaries cameraBoundaries;

    [System.Serializable]
    struct PanningParams
    {
        public float xScaler;
        public float yScaler;
    }

    [System.Serializable]
    struct CameraBoundaries
    {
        public float minX;
        public float maxX;
        public float minZ;
        public float maxZ;
    }

    Camera _camera;
    Transform _cameraParent;

    /// <summary>
    /// Yaw limit in degrees on either side of zero within which an edge push may still rotate the
    /// parent.
    /// </summary>
    float angleRestriction = 20f;
    bool _panning = false;
    bool _lockedLeftPan = false;
    bool _lockedRightPan = false;

    /// <summary>
    /// World offset added to _desiredPos every frame; set by PanCamera and decayed in LateUpdate
    /// once panning stops.
    /// </summary>
    Vector3 _deltaPos;
    Vector3 _desiredPos;
    Vector2 _prevTouchPos;

    Quaternion _rotation;
    /// <summary>
    /// Parent position captured in Awake; every enable snaps the parent back to it.
    /// </summary>
    Vector3 _defaultPos;

    void Awake()
    {
        _camera = GetComponent<Camera>();
        _cameraParent = _camera.transform.parent;

        if ( _cameraParent != null )
        {
            _defaultPos = _cameraParent.position;
            _desiredPos = _cameraParent.position;
        }
    }

    void OnEnable()
    {
        AddListeners();

        if ( _cameraParent != null )
        {
            Vector3 newPos = _defaultPos;
            _cameraParent.position = newPos;
            _desiredPos = newPos;
        }
    }

    void OnDisable()
    {
        RemoveListeners();
    }

    void OnApplicationPause( bool paused )
    {
        if ( paused )
            RemoveListeners();
        else
            AddListeners();
    }

    void AddListeners()
    {
        // A new touch ends panning, so the next swipe re-seeds _prevTouchPos instead of jumping
        // from the last finger position.
        EasyTouch.On_TouchStart += OnSwipeEnd;
        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_SwipeEnd += OnSwipeEnd;
    }

    void RemoveListeners()
    {
        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_TouchStart -= OnSwipeEnd;
        EasyTouch.On_SwipeEnd -= OnSwipeEnd;
    }

    void OnSwipe( Gesture gesture )
    {
        if ( EasyTouch.GetTouchCount() == 1 )
        {
            // A swipe starting on a UIButton, or any swipe while controlsEnabled is false, cancels
            // panning so the map does not move under UI.
            if ( !controlsEnabled || ( gesture.pickObject != null && gesture.pickObject.GetComponent<UIButton>() != null ) )
            {
                _panning = false;
                return;
            }

            // The first frame of a pan seeds the previous position, which gives a zero delta
            // instead of a jump.
            if ( !_panning )
                _prevTouchPos = gesture.position;

            PanCamera( gesture.position - _prevTouchPos );

            _prevTouchPos = gesture.position;
            _panning = true;
        }
        else
        {
            // Two or more fingers end the pan.
            OnSwipeEnd( gesture );
        }
    }

    void OnSwipeEnd( Gesture gesture )
    {
        _panning = false;
    }

    void OnTwist( Gesture gesture )
    {
        if ( gesture.pickObject != null && gesture.pickObject.GetComponent<UIButton>() != null )
        {
            return;
        }

        if ( gesture.twistAngle != 0 )
        {
            RotateCamera( gesture.twistAngle );
        }
    }

    /// <summary>
    /// Pinch out passes -1, so a positive deltaPinch lowers fieldOfView; pinch in passes +1 and
    /// raises it.
    /// </summary>
    void OnPinchOut( Gesture gesture )
    {
        if ( gesture.pickObject != null && gesture.pickObject.GetComponent<UIButton>() != null )
        {
            return;
        }

        if ( gesture.deltaPinch != 0 )
        {
            ZoomCamera( gesture, -1 );
        }
    }

    void OnPinchIn( Gesture gesture )
    {
        if ( gesture.pickObject != null && gesture.pickObject.GetComponent<UIButton>() != null )
        {
            return;
        }

        if ( gesture.deltaPinch != 0 )
        {
            ZoomCamera( gesture, 1 );
        }
    }

    public void CameraLookAt( Vector3 position, bool setCurrent = false )
    {
        // Keeps the parent's local y and pushes z by m_LookAtParentZOffset; e.g. target (10, 0, 5)
        // with offset 15 gives (10, y, 20) before clamping.
        Vector3 newPosition = new Vector3( position.x, _cameraParent.transform.localPosition.y, position.z + m_LookAtParentZOffset );

        //check camera bounds before setting position for look at
        newPosition = CheckBoundaries( newPosition );

        // Without setCurrent the parent eases there over the next LateUpdates; with it, the parent
        // jumps now.
        if ( setCurrent )
            _cameraParent.transform.position = newPosition;
        _desiredPos = newPosition;
    }

    void PanCamera( Vector2 delta )
    {
        if ( lockX )
            delta.x = 0;
        if ( lockZ )
            delta.y = 0;

        // Converts pixels to screen fractions: a 108 px drag on a 1080 px wide screen is 0.1,
        // which with minX -50 and maxX 50 becomes 10 world units on x. Screen y maps to world z.
        delta.x = delta.x / Screen.width;
        delta.y = delta.y / Screen.height;


        //change scale factor to match min to max camera modes
        Vector3 deltaPos1 = ( delta.x * ( cameraBoundaries.maxX - cameraBoundaries.minX ) * Vector3.right );
        deltaPos1 += ( delta.y * ( cameraBoundaries.maxZ - cameraBoundaries.minZ ) * Vector3.forward );
        // Negated so the map follows the finger: dragging right moves the camera toward negative
        // x.
        _deltaPos = deltaPos1 * -1;
    }

    void LateUpdate()
    {

        //keep side panning the speed same at every fov zoom level
        zoomScaler = _camera.fieldOfView / fieldOfViewLowerLimit;

        // Applied every frame, not once per swipe event, so a delta keeps moving the target until
        // it is replaced or decays.
        _desiredPos = _desiredPos + _deltaPos;

        // Each frame removes 25 * smoothDeltaTime of the delta; at 60 fps that is about 0.42 of
        // it.
        if ( !_panning )
            _deltaPos = Vector3.Lerp( _deltaPos, Vector3.zero, 25f * Time.smoothDeltaTime );

        //smoothly move according to touch inertia
        _cameraParent.transform.position = Vector3.Lerp( _cameraParent.transform.position, _desiredPos, 10f * Time.smoothDeltaTime );

        // The parent has already lerped toward the unclamped target this frame, and the second
        // clamp pulls it back inside. Because it runs last, _lockedLeftPan and _lockedRightPan
        // describe the parent's position, not the target's.
        _desiredPos = CheckBoundaries( _desiredPos );
        _cameraParent.transform.localPosition = CheckBoundaries( _cameraParent.transform.localPosition );

        //rotate smoothly if pan locked
        if ( _lockedRightPan && _deltaPos.x > 0 )
        {

            float eulerX = _cameraParent.transform.localRotation.eulerAngles.y;
            // eulerAngles.y lies in [0, 360), so this passes when yaw is within angleRestriction
            // of zero on either side, e.g. 350 or 15 with the default 20.
            if ( eulerX > 360f - angleRestriction || eulerX < angleRestriction )
                RotateCamera( -_deltaPos.x );
        }
        else if ( _lockedLeftPan && _deltaPos.x < 0 )
        {

            float eulerX = _cameraParent.transform.localRotation.eulerAngles.y;
            if ( eulerX > 360f - angleRestriction || eulerX < angleRestriction )
                RotateCamera( -_deltaPos.x );
        }

        //rotate back to default rotation when not panning or not locked
        if ( !_panning || ( !_lockedLeftPan && !_lockedRightPan ) )
        {
            if ( _cameraParent.transform.localRotation != Quaternion.identity )
            {
                _rotation = Quaternion.Slerp( _cameraParent.transform.localRotation, Quaternion.identity, 10f * Time.smoothDeltaTime );
                _cameraParent.transform.localRotation = _rotation;
            }
        }
    }

    Vector3 CheckBoundaries( Vector3 boundPos )
    {
        Vector3 newPos = boundPos;

        // Uses <= and >=, so sitting exactly on an x edge counts as locked; z edges only clamp and
        // set no flag.
        if ( newPos.x <= cameraBoundaries.minX )
        {
            newPos = new Vector3( cameraBoundaries.minX, newPos.y, newPos.z );
            _lockedLeftPan = true;
        }
        else
        {
            _lockedLeftPan = false;
        }

        if ( newPos.x >= cameraBoundaries.maxX )
        {
            newPos = new Vector3( cameraBoundaries.maxX, newPos.y, newPos.z );
            _lockedRightPan = true;
        }
        else
        {
            _lockedRightPan = false;
        }

        if ( newPos.z < cameraBoundaries.minZ )
            newPos = new Vector3( newPos.x, newPos.y, cameraBoundaries.minZ );

        if ( newPos.z > cameraBoundaries.maxZ )
            newPos = new Vector3( newPos.x, newPos.y, cameraBoundaries.maxZ );

        return newPos;
    }

    void RotateCamera( float twistAngle )
    {
        // Rotates about the parent's local up; e.g. twistAngle 2, rotationScaler 5 and a 0.02 s
        // frame give 0.2 degrees.
        _cameraParent.Rotate( Vector3.up, Time.deltaTime * twistAngle * rotationScaler );
    }

    /// <summary>
    /// Snaps the rotation back at once, unlike the eased return in LateUpdate.
    /// </summary>
    public void ResetCameraRotationState()
    {
        _panning = false;
        _cameraParent.transform.localRotation = Quaternion.identity;
    }

    void ZoomCamera( Gesture gesture, float direction )
    {
        _camera.fieldOfView += gesture.deltaPinch * zoomScaler * direction;
        // Clamped after adding, so fieldOfView stays within [fieldOfViewLowerLimit,
        // fieldOfViewHigherLimit].
        _camera.fieldOfView = Mathf.Clamp( _camera.fieldOfView, fieldOfViewLowerLimit, fieldOfViewHigherLimit );
    }
}
