/*
 * Installs the Helpshift SDK through its singleton when the component starts.
 */
using UnityEngine;

public class HelpShiftInstall : MonoBehaviour
{
    public void Start()
    {
        var hs = Helpshift.HelpshiftSdk.getInstance ();
        hs.install ();
    }
}
