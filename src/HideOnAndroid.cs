/*
 * Deactivates its own GameObject unconditionally the first time Start runs.
 */
using UnityEngine;

public class HideOnAndroid : MonoBehaviour
{
        void Start()
        {
                gameObject.SetActive(false);
        }
        
        void Update()
        {
                
        }
}
