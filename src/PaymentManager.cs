/*
 * Empty component marked obsolete, with warning 612 suppressed around its declaration.
 */
using UnityEngine;
#pragma warning disable 612
[System.Obsolete]
public class PaymentManager : MonoBehaviour {
    
}
#pragma warning restore 612
