/*
 * Unity component whose Start and Update hooks have empty bodies, so it performs no work.
 */
using UnityEngine;
using UnityEngine.UI;
public class LocalizeLabel : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
