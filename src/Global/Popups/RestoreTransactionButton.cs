/*
 * Parameterless entry point, usable from a UI event, that asks ProductManager to restore
 * transactions.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using UnityUtilities;

namespace SiegeCastles
{
    public class RestoreTransactionsButton : MonoBehaviour
    {
        public void RestoreTransactions()
        {
            GenericManager<ProductManager>.Instance.RestoreTransactions();
        }
    }
}
