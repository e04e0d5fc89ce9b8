/*
 * Declares an empty MonoBehaviour marked Obsolete, with no fields or methods.
 */
using System;
using UnityEngine.Purchasing;

namespace Circus.Payment
{
    [Obsolete]
        public class PaymentManager : UnityEngine.MonoBehaviour
        {
            
        }

}
