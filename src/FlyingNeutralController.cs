/*
 * Flies the Bird object around this object's position in the horizontal plane. Start places it at
 * a random angle and a random radius between the RangeMin and RangeMax sphere radii. Each
 * FixedUpdate then turns the angle by RotationSpeed degrees and moves the radius in or out by
 * FlySpeed, swinging between the two radii. MoveAndRotateBird turns the angle and radius into an
 * offset from this transform.
 */
using UnityEngine;

public class FlyingNeutralController : MonoBehaviour {
    #region Fields
    /// <summary>
    /// Only the first instance to run Init is stored here; later instances still fly but are not
    /// reachable through it.
    /// </summary>
    public static FlyingNeutralController instance;
    public GameObject Bird;
    Vector3 TargetPoint;
    SphereCollider RangeMin;
    SphereCollider RangeMax;
    BoxCollider HeightLimits;
    float CurrentAngle;
    float CurrentDistanceFromCenter;
    Vector3 CurrentPosition;
    Vector2 CurrentPositionXY;
    Vector3 LastPosition;
    /// <summary>
    /// True while the radius shrinks toward RangeMin and false while it grows toward RangeMax; it
    /// starts true.
    /// </summary>
    bool isLeft = true;
    #endregion

    #region MoreFields
    public Direction FlyingDirection;
    public float FlySpeed = 0.01f;
    public float RotationSpeed = 1f;

    public enum Direction {
        CounterClockwise,
        Clockwise,
    }
    #endregion

    #region MONOFunctions
    void Init() {
        if (instance == null)
            instance = this;
        // Each instance reads its points from its own transform.
        TargetPoint = transform.Find("TargetPoint").transform.position;
        RangeMin = transform.Find("RangeMin").GetComponent<SphereCollider>();
        RangeMax = transform.Find("RangeMax").GetComponent<SphereCollider>();
        HeightLimits = transform.Find("HeightLimits").GetComponent<BoxCollider>();
        float RangesDistance = RangeMax.radius - RangeMin.radius;
        // This is the integer overload, so the start angle is a whole degree from 0 to 358.
        CurrentAngle = Random.Range(0, 359);
        CurrentDistanceFromCenter = RangeMin.radius + Random.Range(0f, RangesDistance);
        MoveAndRotateBird(CurrentAngle, CurrentDistanceFromCenter);
        LastPosition = CurrentPosition;
    }

    Vector2 GetPointByAngleAndDistance(float angle, float dist) {
        // The angle is in degrees from the +X axis; for example, angle 90 and dist 5 give about
        // (0, 5), which is placed as offset (0, 0, 5).
        return new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * dist;
    }

    // Use this for initialization
    void Start() {
        Init();
    }

    // Update is called once per fixed framerate frame
    void FixedUpdate() {
        Flying();
    }
    #endregion

    private void Flying() {
        #region ObjectPositioning
        //Обработка дистанции
        switch (isLeft) {
            case false:
                // On the step that reaches a bound the radius does not change and only the
                // direction flips, so the radius can pass the bound by up to one FlySpeed step.
                if (CurrentDistanceFromCenter < RangeMax.radius)
                    CurrentDistanceFromCenter += FlySpeed;
                else
                    isLeft = true;
                break;
            default:
                if (CurrentDistanceFromCenter > RangeMin.radius)
                    CurrentDistanceFromCenter -= FlySpeed;
                else
                    isLeft = false;
                break;
        }

        switch (FlyingDirection) {
            //Обработка угла
            case Direction.CounterClockwise:
                CurrentAngle -= RotationSpeed;
                break;
            default:
                CurrentAngle += RotationSpeed;
                break;
        }

        //Сторона полета (если летим за границу 360 то возврыщаемся обратно, плюс смена угла начального)
        if (CurrentAngle < 0)
            CurrentAngle += 360f;
        else if (CurrentAngle >= 360) {
            // Keeps the angle in [0, 360): for example, -1 becomes 359, while 360.5 is reset to 0
            // rather than 0.5.
            CurrentAngle = 0;
        }

        MoveAndRotateBird(CurrentAngle, CurrentDistanceFromCenter);
        #endregion
    }

    #region Help
    void MoveAndRotateBird(float CurrentAngle, float CurrentDistanceFromCenter) {
        LastPosition = CurrentPosition;
        CurrentPositionXY = GetPointByAngleAndDistance(CurrentAngle, CurrentDistanceFromCenter);
        CurrentPosition = new Vector3(CurrentPositionXY.x, 0, CurrentPositionXY.y);
        // Looking at the new point before moving there makes the bird face its direction of
        // travel.
        Bird.transform.LookAt(transform.position + CurrentPosition);
        Bird.transform.position = transform.position + CurrentPosition;
    }
    #endregion
}
