/*
 * Empty component whose only effect is requiring a Canvas on its GameObject.
 */
using UnityEngine;

namespace Branovia.BitcoinDealer.App.Tasks
{
    [RequireComponent(typeof (Canvas))]
    public class TaskParent : MonoBehaviour
    {
    }
}
