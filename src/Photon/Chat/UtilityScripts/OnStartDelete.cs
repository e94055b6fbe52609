/*
 * Destroys its own whole GameObject as soon as Unity calls Start.
 */
using UnityEngine;

namespace Photon.Chat.UtilityScripts
{
    public class OnStartDelete : MonoBehaviour
    {
        // Use this for initialization
        private void Start()
        {
            Destroy(gameObject);
        }
    }
}
