using UnityEngine;

/// <summary>
/// HUD pointer towards the shark: turns its pointer to the target's direction from the local player
/// and shows it only while the target is far off and active.
/// </summary>
public class UIGuidingArrow : MonoBehaviour
{
    [SerializeField] private GameObject pointer;
    [SerializeField] private float hideWithin = 60f;

    private Transform target;

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
    }

    private void LateUpdate()
    {
        var me = GameLogic.gameData != null ? GameLogic.gameData.myPlayer : null;
        var toTarget = target != null && me != null ? target.position - me.transform.position : Vector3.zero;
        toTarget.y = 0;

        bool show = target != null && target.gameObject.activeInHierarchy && toTarget.magnitude > hideWithin;
        pointer.SetActive(show);
        if (show)
            transform.rotation = Quaternion.Euler(0, 0, -Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg);
    }
}
