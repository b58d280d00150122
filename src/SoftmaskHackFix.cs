using SoftMasking;
using UnityEngine;

/// <summary>
/// Marks the soft mask dirty every FixTime seconds so it rebuilds.
/// </summary>
[RequireComponent(typeof(SoftMask))]
// Filthy hack to fix a lingering visual bug when the softmask is present.
public class SoftmaskHackFix : MonoBehaviour
{
    [SerializeField]
    private float FixTime = 1f;
    private float delta;

    private SoftMask mask;

    private void Start()
    {
        mask = GetComponent<SoftMask>();
    }

    void OnEnable()
    {
        // The timer restarts each time the object is enabled.
        delta = 0;
    }

    void Update()
    {
        delta += Time.deltaTime;
        if (delta >= FixTime)
        {
            delta = 0f;
            mask.SetDirty();
        }
    }
}
