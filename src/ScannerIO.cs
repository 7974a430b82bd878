/*
 * MonoBehaviour with empty Start and Update hooks.
 */
using UnityEngine;

public class ScannerIO : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
