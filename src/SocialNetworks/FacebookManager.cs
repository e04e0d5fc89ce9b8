/*
 * Declares a singleton MonoBehaviour whose Start method is empty.
 */
using Circus;
using JsonWorkaround;
using UnityEngine;

namespace SocialNetworks
{
    public class FacebookManager : MonoBehaviourSingleton<FacebookManager>
    {
        
        void Start () {
        
        }
    }
}
