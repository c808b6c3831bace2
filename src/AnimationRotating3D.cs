using UnityEngine;

public class AnimationRotating3D : MonoBehaviour {

    public float mXRotationVelocityFactor = 1.0f; //Degrees per second
    public float mYRotationVelocityFactor = 1.0f;
    public float mZRotationVelocityFactor = 1.0f;

    private Transform mCurrentTransform;

    // Use this for initialization
    void Start () {
        mCurrentTransform = transform;
    }
	
	// Update is called once per frame
	void Update () {
        // Speeds are in degrees per second, scaled by frame time. Rotate defaults to local space,
        // so the axes follow the object's current orientation.
        mCurrentTransform.Rotate(mXRotationVelocityFactor * Time.deltaTime, mYRotationVelocityFactor * Time.deltaTime,
            mZRotationVelocityFactor * Time.deltaTime);
    }
}
