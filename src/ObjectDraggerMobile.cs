/*
 * Tracks one touched object through a set of move behaviours (drag, slide, rotate, scale,
 * finished) in response to static events from ObjectDraggerManagerMobile. The constructor records
 * where the touch sits relative to the object on screen, gives the object a gravity-free Rigidbody
 * with Y position and all rotation frozen, and subscribes its handlers. EndDragging makes the body
 * kinematic, unsubscribes and sets toDelete. FixedUpdate does nothing here and can be overridden.
 */
using UnityEngine;

public class ObjectDraggerMobile
{
    protected MoveBehaviour myMoveBehaviour = 0;
    /// <summary>
    /// Set to true only by EndDragging.
    /// </summary>
    public bool toDelete = false;

    protected Camera camera = null;
    protected Transform target = null;
    protected Rigidbody rigidbody = null;
    protected SnapScript snapScript = null;
    protected Vector3 draghelperPos = default(Vector3);
    protected Vector2 dragCorrection = default(Vector2);

    protected Quaternion rotationStart = default(Quaternion);
    protected Vector2 rotationInputstart = default(Vector2);

    public ObjectDraggerMobile(Transform targetTransform, Vector3 hitPosition, Vector2 firstTouch, MoveBehaviour behave) : this(targetTransform, hitPosition, firstTouch, Vector2.zero, behave)
    { }

    public ObjectDraggerMobile(Transform targetTransform, Vector3 hitPosition, Vector2 firstTouch, Vector2 secondTouch, MoveBehaviour behave)
    {
        myMoveBehaviour = behave;

        camera = ObjectDraggerManagerMobile.mainCamera;
        target = targetTransform;

        // Projects the object's ground point (y = 0) to the screen; the offset is that point minus
        // the touch, e.g. (400,300) - (380,310) gives (20,-10).
        Vector3 grabPos = camera.WorldToScreenPoint(new Vector3(target.position.x, 0, target.position.z));
        dragCorrection = (new Vector2(grabPos.x, grabPos.y) - (firstTouch));

        if (myMoveBehaviour == MoveBehaviour.rotate)
        {
            SetUpRotation(firstTouch, secondTouch);
        }
        else
        {
            // The hit point is flattened to y = 0; the rotate branch instead stores the full
            // target position.
            draghelperPos = new Vector3(hitPosition.x, 0, hitPosition.z);
        }

        if (!target.GetComponent<Rigidbody>())
        {
            rigidbody = target.gameObject.AddComponent<Rigidbody>();
        }
        else
        {
            rigidbody = target.GetComponent<Rigidbody>();
        }

        // Drag 4 damps motion once input stops, and the constraints keep the body sliding on its
        // horizontal plane.
        rigidbody.drag = 4;
        rigidbody.useGravity = false;
        rigidbody.isKinematic = false;
        rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

        snapScript = target.GetComponent<SnapScript>();


        // These are static events, so RemoveAllListeners must run to stop an ended dragger from
        // still reacting.
        ObjectDraggerManagerMobile.OnFirstInputEnded += EndFirstInput;
        ObjectDraggerManagerMobile.OnSecondInputEnded += EndSecondInput;
        ObjectDraggerManagerMobile.OnNewDraggerObject += CheckForOldObjectDragger;
        ObjectDraggerManagerMobile.OnScaleStateChange += SetToScale;
        ObjectDraggerManagerMobile.OnNewSecondTouch += ChangeToRotation;
    }

    private void ChangeToRotation(Vector2 firstInput, Vector2 secondInput)
    {
        // A second touch switches to rotation only while dragging; during scale, slide or rotate
        // it is ignored.
        if (myMoveBehaviour == MoveBehaviour.drag)
        {
            myMoveBehaviour = MoveBehaviour.rotate;
            SetUpRotation(firstInput, secondInput);
        }
    }

    private void SetUpRotation(Vector2 firstInput, Vector2 secondInput)
    {
        // The vector between the two touches serves as the reference for later rotation.
        rotationInputstart = (secondInput - firstInput);
        rotationStart = target.rotation;
        draghelperPos = target.position;
    }

    private void SetToScale()
    {
        myMoveBehaviour = MoveBehaviour.scale;
    }

    public void EndDragging()
    {
        if (rigidbody)
        { rigidbody.isKinematic = true; }

        RemoveAllListeners();
        toDelete = true;
    }

    protected void RemoveAllListeners()
    {
        ObjectDraggerManagerMobile.OnFirstInputEnded -= EndFirstInput;
        ObjectDraggerManagerMobile.OnSecondInputEnded -= EndSecondInput;
        ObjectDraggerManagerMobile.OnNewDraggerObject -= CheckForOldObjectDragger;
        ObjectDraggerManagerMobile.OnScaleStateChange -= SetToScale;
        ObjectDraggerManagerMobile.OnNewSecondTouch -= ChangeToRotation;
    }

    public virtual void FixedUpdate()
    {

    }

    private void CheckForOldObjectDragger(Transform oldTarget)
    {
        // A new dragger on the same transform ends this one.
        if (oldTarget == target)
        {
            EndDragging();
        }
    }

    private void EndFirstInput()
    {
        // Lifting the finger mid-drag leaves the object sliding; in any other state input is
        // finished.
        if (myMoveBehaviour == MoveBehaviour.drag)
        {
            myMoveBehaviour = MoveBehaviour.slide;
        }
        else
        {
            myMoveBehaviour = MoveBehaviour.finished;
        }
    }

    private void EndSecondInput()
    {
        // Releasing the second finger while one remains returns a rotate or scale to a drag.
        if (Input.touchCount > 0 && (myMoveBehaviour == MoveBehaviour.rotate || myMoveBehaviour == MoveBehaviour.scale))
        {
            myMoveBehaviour = MoveBehaviour.drag;
        }
        else
        {
            myMoveBehaviour = MoveBehaviour.finished;
        }
    }
}
