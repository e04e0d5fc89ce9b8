/*
 * Unity component holding an inspector-assigned UILabel; it runs no logic.
 */
using UnityEngine;

public class OBBDownloadManager : MonoBehaviour
{
    [SerializeField]
    private UILabel labelOutput;

    public OBBDownloadManager()
    {
    }

    private void Awake()
    {
    }
}
