using UnityEngine;

namespace SiegeCastles
{
    /// <summary>
    /// Sets three int animator parameters, so callers need no Animator reference of their own.
    /// </summary>
    public class GeneralAnimationEventHandler : MonoBehaviour
    {
        #region editorfields

        /// <summary>
        /// Must be assigned in the inspector, because every setter dereferences it.
        /// </summary>
        [Header("Reference here to this game objects animator")]
        [SerializeField]
        private Animator _anim;

        /// <summary>
        /// allows view to control the GeneralIntOne animator parameter with the provided int status parameter
        /// </summary>
        /// <param name="status">the Int value passed back from the view to assign to the animator GeneralIntOne parameter</param>
        public void SetGeneralIntOneParameter(int status)
        {
            // The name must match the int parameter in the Animator controller exactly. The same
            // holds for the other setters.
            _anim.SetInteger("GeneralIntOne", status);
        }

        /// <summary>
        /// allows view to control the GeneralIntTwo animator parameter with the provided int status parameter
        /// </summary>
        /// <param name="status">the Int value passed back from the view to assign to the animator GeneralIntTwo parameter</param>
        public void SetGeneralIntTwoParameter(int status)
        {
            _anim.SetInteger("GeneralIntTwo", status);
        }

        /// <summary>
        /// allows view to control the GeneralIntTHree animator parameter with the provided int status parameter
        /// </summary>
        /// <param name="status">the Int value passed back from the view to assign to the animator GeneralIntThree parameter</param>
        public void SetGeneralIntThreeParameter(int status)
        {
            _anim.SetInteger("GeneralIntThree", status);
        }

        #endregion
    }
}
