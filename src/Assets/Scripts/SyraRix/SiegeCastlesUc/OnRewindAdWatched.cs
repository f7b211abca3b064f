using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// The popup PopupManager holds for after a rewind (rematch) ad has been watched. The rematch itself is
    /// started by PlayAdOnRematch; nothing in the code calls into this popup.
    /// </summary>
    public class OnRewindAdWatched : MonoBehaviour
    {
    }
}
