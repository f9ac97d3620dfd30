/*
 * Builds a camera rig from a pivot, a tilted lower arm and an upper arm, with the camera at its
 * end, then eases the pivot toward a target every frame. Start waits until TargettoFollow supplies
 * a target, and following stops once the target becomes null. AddToOffset plays a zoom animation
 * and waits for the OnCamZoomAnimEnded animation event before sliding the upper arm to the new z
 * offset. If the Animator never fires that event, the slide never starts.
 */
using System.Collections;
using System.Collections.Generic;
using CALDEZO;
using UnityEngine;

public class FollowCam : MonoBehaviour
{
    public Transform target;
    [Range(0.1f, 1f)]
    public float lerpAmount = 0.5f;
    private float zOffset;
    public Vector3 initCamOffset = new Vector3(0, 100, -60);
    public Quaternion initCamRot = Quaternion.Euler(57, 0f, 0f);
    GameObject pivot, lowerArm, upperArm;
    private Vector3 lastPivotPos, lastArmPos;

    private Animator animator;
    private bool didZoomAnim = false;

    void Awake()
    {
        pivot = new GameObject("CameraPivot");
        pivot.transform.position = Vector3.zero;

        lowerArm = new GameObject("CameraLowerArm");
        lowerArm.transform.SetParent(pivot.transform);
        lowerArm.transform.localPosition = initCamOffset;
        lowerArm.transform.rotation = initCamRot;

        upperArm = new GameObject("CameraUpperArm");
        upperArm.transform.SetParent(lowerArm.transform);
        upperArm.transform.localPosition = Vector3.zero;
        upperArm.transform.localRotation = Quaternion.identity;

        // The camera is parented last, so moving the pivot or the upper arm carries it along.
        transform.SetParent(upperArm.transform);
        transform.localPosition = Vector3.zero;

        animator = GetComponent<Animator>();
    }

    IEnumerator Start()
    {
        yield return new WaitUntil(() =>
        {
            return target != null;
        });

        StartCoroutine(Followtarget());
    }

    IEnumerator Followtarget()
    {
        while (pivot != null && target != null)
        {
            Vector3 newPivotPos = new Vector3(target.position.x, target.position.y, target.position.z);
            // lastPivotPos starts at the origin; with lerpAmount 0.5 the pivot covers half the
            // remaining gap each frame, so moving from 0 toward 10 it passes 5, 7.5 and 8.75.
            pivot.transform.position = Vector3.Lerp(lastPivotPos, newPivotPos, lerpAmount);
            lastPivotPos = pivot.transform.position;
            yield return null;
        }
    }

    public void TargettoFollow(Transform target)
    {
        this.target = target;
    }

    public void AddToOffset(float x, float y, float z)
    {
        // Only z is used, and the target offset is fixed from zOffset at the time of the call.
        StartCoroutine(LerpOffsets(zOffset + z));
    }

    IEnumerator LerpOffsets(float newOffZ)
    {
        TriggerCamZoom();

        yield return new WaitUntil(() => didZoomAnim);
        didZoomAnim = false;

        float perc = 0f;
        while (perc < 1f)
        {
            perc += Time.deltaTime;
            // Lerping from the moving zOffset with a growing factor eases the motion in; once perc
            // reaches 1, after about a second, zOffset lands exactly on newOffZ.
            zOffset = Mathf.Lerp(zOffset, newOffZ, perc);
            upperArm.transform.localPosition = upperArm.transform.localPosition.WithZ(zOffset);
            yield return null;
        }
    }

    //for anim
    public void OnCamZoomAnimEnded()
    {
        didZoomAnim = true;
    }

    [ContextMenu("trigCamshake")]
    public void TriggerCamShake()
    {
        animator.SetTrigger("Shake");
    }

    [ContextMenu("AddOfsset")]
    public void AddSetOffset()
    {
        this.AddToOffset(0f, 0f, -20f);
    }

    [ContextMenu("CamZoom")]
    public void TriggerCamZoom()
    {
        animator.SetTrigger("CamZoom");
    }
}
